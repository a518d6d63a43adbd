using System.Reflection;
using RalleLin;

namespace FTSUserInterface.Scripting
{
    /// <summary>
    /// Defines a type that contains the relevant script parameters used to instruct the 
    /// processing script running delegate how or what to run.
    /// </summary>
    public struct ScriptParameters
    {
        /// <summary>
        /// The type of the scripting engine currently being used.
        /// </summary>
        public ScriptType TypeOfScript { get; set; }

        /// <summary>
        /// When running <see cref="ScriptType.CSharp"/> scripts, this is the c# assembly to run.
        /// </summary>
        public Assembly AssemblyToRun { get; set; }
        /// <summary>
        /// When running <see cref="ScriptType.Python"/>, this is the python script to run.
        /// </summary>
        public string PythonScript { get; set; }
        /// <summary>
        /// The user interface object.
        /// </summary>
        public IUserInterface Gui { get; set; }
        /// <summary>
        /// The script engine.
        /// </summary>
        public IScriptEngine Engine { get; set; }
        /// <summary>
        /// Trace Math object.
        /// </summary>
        public ITraceMath Math { get; set; }
        /// <summary>
        /// The device manager object.
        /// </summary>
        public IDeviceManager DeviceManager { get; set; }

        /// <summary>
        /// XOR of the hash of each non-null member. Null members add nothing, so two parameter sets
        /// that differ only in null members still hash alike. DeviceManager is left out here and in
        /// Equals, so the two stay consistent.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = TypeOfScript.GetHashCode();
            if (null != AssemblyToRun)
            {
                hash = hash ^ AssemblyToRun.GetHashCode();
            }
            if (null != PythonScript)
            {
                hash = hash ^ PythonScript.GetHashCode();
            }
            if (null != Gui)
            {
                hash = hash ^ Gui.GetHashCode();
            }
            if (null != Engine)
            {
                hash = hash ^ Engine.GetHashCode();
            }
            if (null != Math)
            {
                hash = hash ^ Math.GetHashCode();
            }
            return hash;
        }

        public override bool Equals(object obj)
        {
            // Null and any other type give false.
            if (!(obj is ScriptParameters))
            {
                return false;
            }
            return Equals((ScriptParameters)obj);
        }

        public bool Equals(ScriptParameters other)
        {
            // Interfaces and the assembly are compared by reference, and PythonScript by string
            // value. Two parameter sets with different DeviceManager objects still count as equal.
            return (this.TypeOfScript == other.TypeOfScript) && (this.AssemblyToRun == other.AssemblyToRun) && (this.PythonScript == other.PythonScript) && (this.Gui == other.Gui) && (this.Engine == other.Engine) && (this.Math == other.Math);
        }
        public static bool operator ==(ScriptParameters script1, ScriptParameters script2)
        {
            return script1.Equals(script2);

        }
        public static bool operator !=(ScriptParameters script1, ScriptParameters script2)
        {
            return !script1.Equals(script2);
        }

    }
}
