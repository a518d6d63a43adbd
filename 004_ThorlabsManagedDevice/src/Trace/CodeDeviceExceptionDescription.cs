/*
 * Maps each CodeDeviceException value, cast to ushort, to its enum member name and passes that
 * table to one shared ReferenceSpectrometerException, which also turns codes into HRESULTs.
 */
using Thorlabs.SpectraData.Exchange;
using System;
using System.Collections.Generic;

namespace Thorlabs.ManagedDevice.Trace
{
    public static class CodeDeviceExceptionDescription
    {
        public static readonly ReferenceSpectrometerException Reference = new ReferenceSpectrometerException(PopulateCustomIssues()); 

        private static IDictionary<ushort, string> PopulateCustomIssues()
        {
            var lst = new Dictionary<ushort, string>();
            foreach (CodeDeviceException code in Enum.GetValues(typeof(CodeDeviceException)))
            {
                // Add needs unique keys, so two enum members with the same numeric value would
                // make it throw while the static Reference field is initialized.
                lst.Add((ushort)code, GetDescription(code));
            }

            return lst;
        }

        public static string GetDescription(CodeDeviceException code)
        {
            return code.ToString();
        }

        public static int GetHResult(CodeDeviceException code)
        {
            return ReferenceSpectrometerException.GetHResult((ushort)code);
        }
    }
}
