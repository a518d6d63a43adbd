/*
 * Compiles and starts a user script, then reports on it through events. Run compiles Python source
 * with an IronPython engine and anything else as C#; for C# it creates the first concrete script
 * class it finds. Start marks the script as running and launches RunScript on its own thread.
 * RunScript hands the script its collaborators and, whatever happens, clears the running flag,
 * closes any output file and raises OnScriptStopped. Events go to the synchronization context
 * captured in Run, and the script calls back through the IScriptEngine members for output,
 * sleeping and cancelling.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using FTSUserInterface.Controllers;
using FTSUserInterface.Scripting;
using IronPython.Hosting;
using Microsoft.CSharp;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using RalleLin;

namespace FTSGUI
{
    /// <summary>
    /// A user script being run: the C# source of a script file is compiled in memory and its
    /// script class (a RalleLinScript or an IThorlabsOSAScript) is run on a background thread with
    /// the user interface, the device manager, the trace math and this object as its engine. A
    /// Python script is compiled by IronPython and run the same way, with these objects as its
    /// variables _gui, _deviceMgr, _math and _script.
    /// </summary>
    internal class OSAScript : IScriptEngine
    {
        private readonly IRunnableScript m_file;
        private readonly IUserInterface m_gui;
        private readonly IDeviceManager m_deviceManager;
        /// <summary>
        /// Context of the thread that called Run; Raise posts every event to it, so handlers on a
        /// UI thread can touch controls.
        /// </summary>
        private SynchronizationContext m_context;
        /// <summary>
        /// Open file output set by DirectOutputToFile; while non-null, WriteLine goes here instead
        /// of Output.
        /// </summary>
        private TextWriter m_fileOutput;
        /// <summary>
        /// Volatile because the script thread clears it while other threads read IsScriptRunning.
        /// </summary>
        private volatile bool m_isRunning;

        public event EventHandler OnScriptStarted;
        public event EventHandler OnScriptStopped;
        public event EventHandler OnScriptCompilationError;
        public event EventHandler OnScriptRuntimeError;

        public OSAScript(IRunnableScript file, IUserInterface gui, IDeviceManager deviceManager)
        {
            m_file = file;
            m_gui = gui;
            m_deviceManager = deviceManager;
            // Until a caller sets Output, compiler messages and script output are discarded.
            Output = TextWriter.Null;
        }

        /// <summary>
        /// Where the compiler messages and the script's WriteLine calls go.
        /// </summary>
        public TextWriter Output { get; set; }

        public bool IsScriptRunning => m_isRunning;

        public string Name => m_file.NameOfFile;

        /// <summary>
        /// Compiles the script and starts it; compiler errors are written to the output and end
        /// the run before it starts.
        /// </summary>
        public void Run()
        {
            // The flag is set only in Start, so a failed compile leaves it false and Run can be
            // called again.
            if (m_isRunning)
                throw new InvalidOperationException("The script is already running.");
            m_context = SynchronizationContext.Current;
            // Reset so that a Cancel from an earlier run does not stop this one at once.
            CancellationPending = false;

            if (m_file.ScriptType == ScriptType.Python)
            {
                CompiledCode code = CompilePython();
                if (null != code)
                    Start(code, null);
                return;
            }

            CompilerResults results;
            using (var compiler = new CSharpCodeProvider())
            {
                // The assembly exists only in memory and is loaded into this process, so its types
                // can be created directly.
                var parameters = new CompilerParameters { GenerateInMemory = true, GenerateExecutable = false };
                // The assemblies are referenced by their file location, so scripts can use the
                // RalleLin, SelteTia and IThorlabsOSAScript types the program itself loads.
                parameters.ReferencedAssemblies.AddRange(new[] {
                    "System.dll", "System.Core.dll", "System.Xml.dll", "System.Windows.Forms.dll", "System.Drawing.dll",
                    typeof(RalleLinScript).Assembly.Location, typeof(SelteTia.ErrorMessage).Assembly.Location,
                    typeof(IThorlabsOSAScript).Assembly.Location });
                results = compiler.CompileAssemblyFromSource(parameters, m_file.ScriptContents);
            }
            if (results.Errors.HasErrors)
            {
                foreach (CompilerError error in results.Errors)
                    Output.WriteLine(string.Format("Line {0}: {1}", error.Line, error.ErrorText));
                // A compile failure raises only OnScriptCompilationError; OnScriptStarted and
                // OnScriptStopped are never raised for it.
                Raise(OnScriptCompilationError);
                return;
            }

            // If the source has several matching classes, only the first that GetTypes returns is
            // run.
            Type scriptType = results.CompiledAssembly.GetTypes().FirstOrDefault(t => !t.IsAbstract && (typeof(RalleLinScript).IsAssignableFrom(t) || typeof(IThorlabsOSAScript).IsAssignableFrom(t)));
            if (null == scriptType)
            {
                Output.WriteLine("The script holds no class derived from RalleLinScript.");
                Raise(OnScriptCompilationError);
                return;
            }

            // CreateInstance needs a public parameterless constructor; an exception from it is
            // thrown on the caller's thread, because Run has no catch.
            Start(Activator.CreateInstance(scriptType), results.CompiledAssembly);
        }

        /// <summary>
        /// Compiles a Python script with the program's assemblies loaded, so that it can import
        /// RalleLin; a syntax error is written to the output and ends the run before it starts.
        /// </summary>
        private CompiledCode CompilePython()
        {
            ScriptEngine engine = Python.CreateEngine();
            foreach (var assembly in new[] { typeof(RalleLinScript).Assembly, typeof(SelteTia.ErrorMessage).Assembly })
                engine.Runtime.LoadAssembly(assembly);
            // Both sys.stdout and sys.stderr go through PrintStream into this object's WriteLine,
            // so a file set by DirectOutputToFile also receives Python prints.
            engine.Runtime.IO.SetOutput(new PrintStream(this), Encoding.UTF8);
            engine.Runtime.IO.SetErrorOutput(new PrintStream(this), Encoding.UTF8);
            try
            {
                // Passing the full file name as the source path makes errors refer to the script
                // file.
                return engine.CreateScriptSourceFromString(m_file.ScriptContents, m_file.FullFileName, SourceCodeKind.File).Compile();
            }
            catch (Microsoft.Scripting.SyntaxErrorException error)
            {
                Output.WriteLine(string.Format("Line {0}: {1}", error.Line, error.Message));
                Raise(OnScriptCompilationError);
                return null;
            }
        }

        private void Start(object script, System.Reflection.Assembly assembly)
        {
            // The flag is set before the thread starts, so IsScriptRunning is already true when
            // Run returns.
            m_isRunning = true;
            Raise(OnScriptStarted);
            var thread = new Thread(() => RunScript(script, assembly)) { IsBackground = true, Name = "Script " + Name };
            // STA must be set before Start; Windows Forms dialogs and COM objects that the script
            // uses need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Asks the script to stop; the script sees CancellationPending and Sleep returns early.
        /// </summary>
        public void Cancel()
        {
            CancellationPending = true;
        }

        private void RunScript(object script, System.Reflection.Assembly assembly)
        {
            try
            {
                var math = new TraceMathWrapper();
                if (script is CompiledCode python)
                {
                    // Each run gets a fresh scope, so variables from an earlier run are not
                    // carried over.
                    ScriptScope scope = python.Engine.CreateScope();
                    scope.SetVariable("_gui", m_gui);
                    scope.SetVariable("_deviceMgr", m_deviceManager);
                    scope.SetVariable("_script", this);
                    scope.SetVariable("_math", math);
                    python.Execute(scope);
                }
                else if (script is RalleLinScript ralleLinScript)
                {
                    // Every Register call comes before Run, so the script can use its
                    // collaborators from its first line.
                    ralleLinScript.RegisterGUI(m_gui);
                    ralleLinScript.RegisterDeviceManager(m_deviceManager);
                    ralleLinScript.RegisterEngine(this);
                    ralleLinScript.RegisterMath(math);
                    ralleLinScript.Run();
                }
                else
                {
                    ((IThorlabsOSAScript)script).RunScript(new ScriptParameters { TypeOfScript = ScriptType.CSharp, AssemblyToRun = assembly, Gui = m_gui, Engine = this, Math = math, DeviceManager = m_deviceManager });
                }
            }
            catch (Exception exception)
            {
                // Only the message is written; after this, the finally block still raises
                // OnScriptStopped, so a runtime error produces both events in that order.
                Output.WriteLine("Script error: " + exception.Message);
                Raise(OnScriptRuntimeError);
            }
            finally
            {
                // Cleared before OnScriptStopped is posted, so its handlers see IsScriptRunning as
                // false and may start another run.
                m_isRunning = false;
                // Closes a file the script left open, so its content is written out even when the
                // script fails.
                DirectOutputToConsole();
                Raise(OnScriptStopped);
            }
        }

        private void Raise(EventHandler handler)
        {
            if (null == handler)
                return;
            // Post does not wait, so the script thread carries on while the handler is queued;
            // without a context the handler runs on the raising thread.
            if (null != m_context)
                m_context.Post(state => handler(this, EventArgs.Empty), null);
            else
                handler(this, EventArgs.Empty);
        }

        #region IScriptEngine

        public bool CancellationPending { get; set; }

        public void DirectOutputToFile(string fullFileName)
        {
            DirectOutputToConsole();
            // Opened in append mode, so earlier content of the file is kept; any previous file is
            // closed first by the call above.
            m_fileOutput = new StreamWriter(fullFileName, true);
        }

        public void DirectOutputToConsole()
        {
            m_fileOutput?.Dispose();
            m_fileOutput = null;
        }

        public void WriteLine(string message)
        {
            (m_fileOutput ?? Output).WriteLine(message);
        }

        public void Sleep(int milliseconds)
        {
            // Polls in slices of at most 50 ms, so a Cancel takes effect within about 50 ms.
            // Sleep(120) sleeps 50, 50, then 20; zero or a negative value returns at once.
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!CancellationPending && DateTime.Now < end)
                Thread.Sleep(Math.Max(0, Math.Min(50, (int)(end - DateTime.Now).TotalMilliseconds)));
        }

        public T CastObjectTo<T>(object obj) where T : class
        {
            // Returns null when obj is null or is not a T, rather than throwing.
            return obj as T;
        }

        #endregion

        /// <summary>
        /// What a Python script prints: each line written to sys.stdout or sys.stderr goes to the
        /// script's output as one WriteLine.
        /// </summary>
        private class PrintStream : Stream
        {
            private readonly OSAScript m_script;

            public PrintStream(OSAScript script)
            {
                m_script = script;
            }

            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();

            public override void Write(byte[] buffer, int offset, int count)
            {
                // Trailing newlines are dropped before splitting, and '\r' is removed from each
                // piece. "a\r\nb\n" becomes the lines "a" and "b"; a bare "\n" gives one empty
                // line.
                foreach (string line in Encoding.UTF8.GetString(buffer, offset, count).TrimEnd('\n').Split('\n'))
                    m_script.WriteLine(line.TrimEnd('\r'));
            }
        }
    }
}
