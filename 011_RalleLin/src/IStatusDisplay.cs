/*
 * Single-method sink for showing a status message.
 */
using System;

namespace RalleLin
{
    public interface IStatusDisplay
    {
        void ShowStatusMessage(String message);
    }
}
