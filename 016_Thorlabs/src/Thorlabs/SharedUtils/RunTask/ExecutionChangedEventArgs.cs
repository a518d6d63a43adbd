/*
 * Event arguments that carry the name of a changed execution property.
 */
using System.ComponentModel;

namespace Thorlabs.SharedUtils.RunTask
{
    public class ExecutionChangedEventArgs : PropertyChangedEventArgs
    {
        public ExecutionChangedEventArgs(string propertyName) : base(propertyName) { }
    }
}
