/*
 * Runs one external program at a time without a shell and captures standard output and standard
 * error line by line into two buffers. Process_Start claims IsBusy under _lockOutput, resets the
 * buffers and completion flags, wires the event handlers and starts asynchronous reads. A run
 * counts as finished only after the exit event and the end-of-stream markers of both streams have
 * all arrived; then FinishedSuccessfully is set and FinishedDetails and Finished are raised.
 * Process_StartAndWait_Async bridges that event into an awaitable task, and the single Process
 * instance is reused across runs until Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Thorlabs.SpectraData.Exchange;

namespace Thorlabs.SpectraData.Process
{
	/// <summary>
	/// Launch an external process with the arguments as given to the <see cref="LaunchParam"/>
	/// The target process output messages and/or error - both are collected into reports
	/// They might be retrieved asynchronously.
	/// The implementation is not thread safe and should be further on standalone and/or asynchronous called only 
	/// </summary>
	public class ProcessLaunchAndRead : IDisposable
	{
		private const string Unsuccess = "Operation was not successful";
		private readonly LaunchParam _param;
		private string _latestMessage;
		
		/// <summary>
		/// Makes repeated Dispose calls no-ops.
		/// </summary>
		private bool _disposedValue;

		/*
		 * Reliable process control and asynchronous messaging
		 * No reentrance should be ensured
		 * Some variables has to be encapsulated - process itself programmed to avoid reentrance
		 */
#pragma warning disable HAA0501 // Explicit new array type allocation - array contains reference types
		private readonly System.Diagnostics.Process _process = new System.Diagnostics.Process { EnableRaisingEvents = true };
#pragma warning restore HAA0501 // Explicit new array type allocation - array contains reference types
		/// <summary>
		/// Guards the IsBusy transitions and the finish message; the buffers and completion flags
		/// are written by the event handlers outside this lock.
		/// </summary>
		private readonly object _lockOutput = new object();
		private readonly StringBuilder _sortOutput = new StringBuilder();
		private readonly StringBuilder _sortError = new StringBuilder();

		/// <summary>
		/// One flag per completion signal; all three must be true before Process_Finished runs.
		/// </summary>
		private bool _finishExit;
		private bool _finishOutput;
		private bool _finishError;

		/// <summary>
		/// A public delegate field rather than an event, so outside code can also assign or invoke
		/// it; it receives the same text as LatestOperationMessage.
		/// </summary>
		public EventHandler<string> Finished;
		/// <summary>
		/// Subscribed to only by Process_StartAndWait_Async, which turns completion into a task
		/// result.
		/// </summary>
		private EventHandler<ExecutionEventArgs> FinishedDetails;
		
		public bool IsBusy { get; private set; }
		public bool FinishedSuccessfully { get; private set; }
		public LaunchParam Param => _param;
		public string LatestOperationMessage => GetOperationMessage();
		public Exception LatestException { get; private set; }

		private void InvokeFinished(string details)
		{
			Finished?.Invoke(this, details);
		}

		private void InvokeFinishedDetails()
		{
			// Read after FinishedSuccessfully and IsBusy are updated, so it carries the captured
			// output on success and the error text otherwise.
			var msg = LatestOperationMessage;

#pragma warning disable HAA0101 // Array allocation for params parameter - not used by Event Handler
#pragma warning disable HAA0502 // Explicit new reference type allocation
			FinishedDetails?.Invoke(this, new ExecutionEventArgs
			{
				Result = FinishedSuccessfully,
				Output = msg,
				Error = LatestException,
				Cancelled = false
			});
#pragma warning restore HAA0502 // Explicit new reference type allocation
#pragma warning restore HAA0101 // Array allocation for params parameter - not used by Event Handler

			InvokeFinished(msg);
		}

		public ProcessLaunchAndRead() : this(null)
		{
		}

		/// <summary>
		/// A null param becomes an empty LaunchParam, whose null ExeUri leads to the not-found
		/// path.
		/// </summary>
		public ProcessLaunchAndRead(LaunchParam param)
		{
			if (param == null)
			{
				_param = new LaunchParam();
			}
			else
			{
				_param = param;
			}
		}

		public async Task<string> Process_StartAndWait_Async()
		{
#pragma warning disable HAA0501 // Explicit new array type allocation - array contains reference types
#pragma warning disable HAA0502 // Explicit new reference type allocation
			// RunContinuationsAsynchronously keeps the awaiting code from running inline on the
			// thread that raised the finish event, which can be an output-reading thread.
			var tcs = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
#pragma warning restore HAA0502 // Explicit new reference type allocation
#pragma warning restore HAA0501 // Explicit new array type allocation - array contains reference types

			void handler(object o, ExecutionEventArgs e)
			{
				// InvokeFinishedDetails always sends Cancelled as false, so this branch is not
				// reached from it.
				if (e.Cancelled)
				{
					tcs.SetCanceled();
				}
				else if (e.Error != null)
				{
					// A recorded exception faults the task; otherwise the text completes it even
					// for a failed run, and GetFinishOrError decides afterwards.
					tcs.SetException(e.Error);
				}
				else
				{
					tcs.SetResult(e.Output);
				}
			};

			FinishedDetails += handler;
			// If the start is refused or fails, the task is failed here so the await does not hang.
			if (!Process_Start())
			{
				FinishedDetails -= handler;
				// TrySetException is used because a failed start may already have completed the
				// task through Process_StartFailed; a refused busy start raises no event and is
				// completed here.
				tcs.TrySetException(new SpectrometerException(_latestMessage ?? Unsuccess));
			}
			try
			{
				string result = await tcs.Task;
				return GetFinishOrError(FinishedSuccessfully, result);
			}
			catch (Exception e)
			{
				// Every failure reaches the caller as SpectrometerException with the generic text,
				// wrapping the original, including the exception thrown by GetFinishOrError.
				throw new SpectrometerException(Unsuccess, e);
			}
			finally
			{
				// Removing a handler that is already removed has no effect.
				FinishedDetails -= handler;
			}
		}

		public bool Process_Start()
		{
			bool result = false;

			// Checking and setting IsBusy together under the lock stops two callers from both
			// starting; a refused call changes only _latestMessage and leaves the running process
			// alone.
			lock (_lockOutput)
			{
				if (IsBusy)
				{
					_latestMessage = "New Process is starting";
					return result;
				}

				IsBusy = true;
				LatestException = null;
			}

			try
			{
				// Prepare the process to run - external program w/ parameters
				string file = Param.ExeUri;
				string arguments = Param.Arguments;
				// A missing file ends the run at once and raises the finish event.
				if (File.Exists(file))
				{
#pragma warning disable HAA0502 // Explicit new reference type allocation
					ProcessStartInfo startInfo = new ProcessStartInfo
					{
						FileName = file,
						UseShellExecute = false,
						RedirectStandardOutput = true,
						RedirectStandardError = true
					};
#pragma warning restore HAA0502 // Explicit new reference type allocation

					if (!string.IsNullOrEmpty(arguments))
					{
						startInfo.Arguments = arguments;
					}

					if (_process != null)
					{
						// Buffers and flags are reset before the new start so text and end markers
						// from a previous run are not counted.
						_sortOutput.Clear();
						_sortError.Clear();
						_finishExit = false;
						_finishOutput = false;
						_finishError = false;

						_process.StartInfo = startInfo;
						// Handlers are removed before being added, so reusing the instance
						// subscribes them only once.
						_process.OutputDataReceived -= Process_DataReceived;
						_process.ErrorDataReceived -= Process_ErrorReceived;
						_process.Exited -= Process_Exited;
						_process.OutputDataReceived += Process_DataReceived;
						_process.ErrorDataReceived += Process_ErrorReceived;
						_process.Exited += Process_Exited;

						result = _process.Start();
						_latestMessage = "Process is running";

						// Asynchronous reads begin only after Start; each line then arrives on the
						// data events, and a final null Data marks the end of that stream.
						_process.BeginOutputReadLine();
						_process.BeginErrorReadLine();
					}
					else
					{
						_latestMessage = "Cannot start process";
					}
				}
				else
				{
					_latestMessage = "External program not found: " + file;
					Process_StartFailed();
				}
			}
			catch (Exception e)
			{
				// A start exception goes into the error text and into LatestException.
				_sortError.AppendLine(e.Message);
				LatestException = e;
				Process_StartFailed();
			}

			return result;
		}

		private void Process_StartFailed()
		{
			// Marks the run failed, releases IsBusy and raises the finish events so an awaiting
			// caller completes even though no process exited.
			FinishedSuccessfully = false;
			lock (_lockOutput)
			{
				IsBusy = false;
			}

			InvokeFinishedDetails();
		}

		private void Process_Finished(bool disposing)
		{
			// Success needs exit code 0 and no text at all on standard error; e.g. a program that
			// exits 0 but writes one warning to stderr counts as failed.
			FinishedSuccessfully = _process != null && _process.ExitCode == 0 && _sortError.Length == 0;
			if (_process != null)
			{
				// Close frees the resources of the finished run; the same instance is started
				// again on the next run.
				_process.Close();
			}

			lock (_lockOutput)
			{
				_latestMessage = "Process is finished";
				IsBusy = false;
			}

			// During disposal the finish events are not raised.
			if (!disposing)
			{
				InvokeFinishedDetails();
			}
		}

		private void Process_CheckFinish()
		{
			// The signals can arrive in any order; the handler that observes all three flags set
			// triggers the finish.
			if (_finishExit && _finishError && _finishOutput)
			{
				Process_Finished(false);
			}
		}

		private void Process_Exited(object sender, EventArgs e)
		{
			_finishExit = true;
			Process_CheckFinish();
		}

		private void Process_DataReceived(object sender, DataReceivedEventArgs e)
		{
			if (e != null)
			{
				// A null Data reference indicates the end of the output stream
				var endInput = e.Data == null;
				// The flags are reset at each start.
				_finishOutput = endInput;
				if (endInput)
				{
					Process_CheckFinish();
				}
				else
				{
					_sortOutput.AppendLine(e.Data);
				}
			}
		}

		private void Process_ErrorReceived(object sender, DataReceivedEventArgs e)
		{
			if (e != null)
			{
				// A null Data reference indicates the end of the output stream
				var endInput = e.Data == null;
				_finishError = endInput;
				if (endInput)
				{
					Process_CheckFinish();
				}
				else
				{
					_sortError.AppendLine(e.Data);
				}
			}
		}

		/// <summary>
		/// While busy it reports the status message plus any exception. After finishing it returns
		/// the collected standard output on success, or the standard error text otherwise, which
		/// also holds a start exception's message.
		/// </summary>
		private string GetOperationMessage()
		{
			if (IsBusy)
			{
				string msg = _latestMessage ?? string.Empty;

				if (LatestException != null)
				{
					msg = $"{msg} - Error occurred: {LatestException.ToString()}";
				}

				return msg;
			}

			if (FinishedSuccessfully)
			{
				return _sortOutput?.ToString();
			}

			return _sortError?.ToString();
		}

		/// <summary>
		/// On success returns the output; otherwise builds text such as "Operation was not
		/// successful: tool.exe; with arguments: -v" and throws it as SpectrometerException.
		/// </summary>
		private string GetFinishOrError(bool result, string output)
		{
			if (result)
			{
				return output;
			}

			var msg = Unsuccess;

			if (_process != null && _process.StartInfo != null)
			{
				if (!string.IsNullOrEmpty(_process.StartInfo.FileName))
				{
					msg = $"{msg}: {_process.StartInfo.FileName}";
				}
				if (!string.IsNullOrEmpty(_process.StartInfo.Arguments))
				{
					msg = $"{msg}; with arguments: {_process.StartInfo.Arguments}";
				}
			}

			if (LatestException != null)
			{
				throw new SpectrometerException(msg);
			}

			throw new SpectrometerException(msg, LatestException);
		}

		/// <summary>
		/// Detaches the handlers first so no later callback arrives, ends a still-busy run without
		/// raising events, then disposes the process; any exception here is swallowed.
		/// </summary>
		private void FreeProcess(bool disposing)
		{
			try
			{
				if (_process != null)
				{
					_process.OutputDataReceived -= Process_DataReceived;
					_process.ErrorDataReceived -= Process_ErrorReceived;
					_process.Exited -= Process_Exited;
					if (IsBusy)
					{
						Process_Finished(disposing);
					}

					_process.Dispose();
				}
			}
			catch
			{
			}
		}

		#region Dispose

		protected virtual void Dispose(bool disposing)
		{
			if (!_disposedValue)
			{
				if (disposing)
				{
					FreeProcess(disposing);
				}

				_disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// Carries completion data from InvokeFinishedDetails to the async handler, which reads
		/// Cancelled, Error and Output.
		/// </summary>
		private class ExecutionEventArgs : EventArgs
		{
			public bool Result;
			public string Output;
			public Exception Error;
			public bool Cancelled;
		}
	}
}
