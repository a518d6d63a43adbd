/*
 * Declares a script entry point that runs with the given parameters.
 */
namespace FTSUserInterface.Scripting
{
    public interface IThorlabsOSAScript
    {
        void RunScript(ScriptParameters parameters);
    }
}
