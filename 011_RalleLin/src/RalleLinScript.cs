using Root = RalleLin;

namespace RalleLin
{
    /// <summary>
    /// Abstract class (interface) for evaluation scripts on the platform.
    /// This calls allows to create scripts that can be used in the platform.
    /// </summary>
    public abstract class RalleLinScript
    {
        protected IDeviceManager _deviceMgr;
        protected IUserInterface _gui;
        protected Root.IScriptEngine _script;
        protected Root.ITraceMath _math;

        /// <summary>
        /// Run is called after the Register methods; fields stay null for any service not
        /// registered.
        /// </summary>
        public abstract void Run();

        /// <summary>
        /// Each Register call replaces the earlier reference.
        /// </summary>
        public void RegisterDeviceManager(IDeviceManager devManager)
        {
            _deviceMgr = devManager;
        }

        public void RegisterGUI(IUserInterface gui)
        {
            _gui = gui;
        }

        public void RegisterEngine(Root.IScriptEngine engine)
        {
            _script = engine;
        }

        public void RegisterMath(Root.ITraceMath math)
        {
            _math = math;
        }
    }
}
