/*
 * Starts an external program described by a LaunchParam through the shell, either waiting for its
 * exit or returning right after the start. Both public entry points funnel into Process_Control,
 * which checks the file, builds the start info and records outcomes in _latestMessage or
 * LatestException instead of throwing. LatestOperationMessage joins the last message with any
 * exception text when read. The return value is the exit code when waiting, 0 when started without
 * waiting, and -1 when the program is not found or starting throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using Thorlabs.SpectraData.Exchange;

namespace Thorlabs.SpectraData.Process
{
	/// <summary>
	/// Class provides capabilities for the development testing and diagnostic - might not be available in the stable version.
	/// </summary>
	public class CommandLineLaunch
	{
		private readonly LaunchParam _param;
		private string _latestMessage;
		/// <summary>
		/// When set, the local File.Exists check is skipped and FileName is handed to the shell as
		/// given.
		/// </summary>
		private readonly bool _isRemote;

		public LaunchParam Param => _param;
		public string LatestOperationMessage => GetOperationMessage();
		public Exception LatestException { get; private set; }

		/// <summary>
		/// A null param becomes an empty LaunchParam with a null ExeUri, so a launch then reports
		/// the program as not found unless remote mode is on.
		/// </summary>
		public CommandLineLaunch() : this(null)
		{
		}

		public CommandLineLaunch(LaunchParam param) : this(param, false)
		{
		}

		public CommandLineLaunch(LaunchParam param, bool isRemote)
		{
			if (param == null)
			{
				_param = new LaunchParam();
			}
			else
			{
				_param = param;
			}

			_isRemote = isRemote;
		}

		public int Process_StartAndWait()
		{
			return Process_Control(true);
		}

		public int Process_StartNoWait()
		{
			return Process_Control(false);
		}

		private int Process_Control(bool wait)
		{
			var processExit = -1;
			try
			{
				// Prepare the process to run - external program w/ parameters
				string file = Param.ExeUri;
				string arguments = Param.Arguments;
				// UseShellExecute true means output is not redirected and the shell opens the
				// target, which also allows files opened by association.
				if (_isRemote || File.Exists(file))
				{
					ProcessStartInfo startInfo = new ProcessStartInfo
					{
						FileName = file,
						UseShellExecute = true
					};

					if (!string.IsNullOrEmpty(arguments))
					{
						startInfo.Arguments = arguments;
					}

					if (wait)
					{
						processExit = StartAndWait(startInfo);
					}
					else
					{
						System.Diagnostics.Process.Start(startInfo);
						processExit = 0; // Process not finished but started
					}
				}
				else
				{
					// Neither _latestMessage nor LatestException is cleared at the start of a
					// call, so values from an earlier run stay visible until overwritten.
					_latestMessage = "External program not found: " + file;
				}
			}
			catch (Exception e)
			{
				LatestException = e;
			}

			return processExit;
		}

		private int StartAndWait(ProcessStartInfo commandLine)
		{
			int result = -1;
			using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(commandLine))
			{
				process.WaitForExit();
#pragma warning disable HAA0601 // Value type to reference type conversion allocation for string concatenation
				_latestMessage = "Export process exited with code: " + process.ExitCode.ToString("D");
#pragma warning restore HAA0601 // Value type to reference type conversion allocation for string concatenation
				result = process.ExitCode;
				process.Close();
			}

			return result;
		}

		private string GetOperationMessage()
		{
			// Example: "External program not found: tool.exe" with no exception reads unchanged;
			// with one, " - Error occurred: " plus the full exception text is appended.
			string msg = _latestMessage ?? string.Empty;

			if (LatestException != null)
			{
				msg = $"{msg} - Error occurred: {LatestException.ToString()}";
			}

			return msg;
		}
	}
}
