/*
 * Languages a script can be written in: C# or Python.
 */
namespace FTSUserInterface.Scripting
{
    public enum ScriptType
    {
        CSharp,
        Python
    }
}
