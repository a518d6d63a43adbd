/*
 * Validation contract: a pass/fail check, marshalled as one unmanaged byte, plus its error
 * message.
 */
using System.Runtime.InteropServices;

namespace FTSCalibrationAssistant {
    public interface IValidationRule<ItemType> {

        [return: MarshalAs (UnmanagedType.U1)]
        bool IsValid ();

        string ErrorMessage ();
    }
}
