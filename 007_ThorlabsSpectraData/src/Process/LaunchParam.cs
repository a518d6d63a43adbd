/*
 * Collects an executable path and an ordered list of argument tokens, then joins the tokens into
 * one space-separated command line on each read of Arguments. The Register methods drop null or
 * empty input, and RegisterArgumentPath wraps the path in double quotes. GetArguments filters out
 * empty entries, such as one passed to the two-argument constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.SpectraData.Exchange;

namespace Thorlabs.SpectraData.Process
{
	/// <summary>
	/// Class provides capabilities for the development testing and diagnostic - might not be available in the stable version.
	/// </summary>
	public class LaunchParam
	{
	    /// <summary>
	    /// Token order is insertion order and is the order on the command line; no quoting is added
	    /// except by RegisterArgumentPath.
	    /// </summary>
	    private readonly List<string> _argumentsBuilder = new List<string>();
		public string ExeUri { get; private set; }
		public string Arguments => GetArguments();

		public LaunchParam()
		{
		}

		public LaunchParam(string exeUri)
		{
			ExeUri = exeUri;
		}

		public LaunchParam(string exeUri, string arguments)
		{
			ExeUri = exeUri;
			// Added without an empty check; GetArguments skips it later if it is null or empty.
			_argumentsBuilder.Add(arguments);
		}

		public void RegisterArgument(string arg)
		{
			if (!string.IsNullOrEmpty(arg) && _argumentsBuilder != null)
			{
				_argumentsBuilder.Add(arg);
			}
		}

		public void RegisterArgumentsPair(string argKey, string argValue)
		{
			// A pair is added only when both parts are non-empty, so a key never appears without
			// its value.
			if (!string.IsNullOrEmpty(argKey) && !string.IsNullOrEmpty(argValue) && _argumentsBuilder != null)
			{
				_argumentsBuilder.Add(argKey);
				_argumentsBuilder.Add(argValue);
			}
		}

		public void RegisterArgumentPath(string path, string argKey = null)
		{
			if (!string.IsNullOrEmpty(path) && _argumentsBuilder != null)
			{
				if (!string.IsNullOrEmpty(argKey))
				{
					_argumentsBuilder.Add(argKey);
				}

				// Example: path data\run 1.csv with key -in adds the tokens -in and "data\run
				// 1.csv".
				_argumentsBuilder.Add("\"" + path + "\"");
			}
		}

		private string GetArguments()
		{
			if (_argumentsBuilder == null || _argumentsBuilder.Count() == 0)
			{
				return string.Empty;
			}

			var verified = _argumentsBuilder.Where(x => !string.IsNullOrEmpty(x));
			if (verified == null || verified.Count() == 0)
			{
				return string.Empty;
			}

#pragma warning disable HAA0301 // Closure Allocation Source
#pragma warning disable HAA0302 // Display class allocation to capture closure
#pragma warning disable HAA0401 // Possible allocation of reference type enumerable object
			// Example: tokens -a, an empty string and x join to "-a x".
			return string.Join(" ", verified);
#pragma warning restore HAA0401 // Possible allocation of reference type enumerable object
#pragma warning restore HAA0302 // Display class allocation to capture closure
#pragma warning restore HAA0301 // Closure Allocation Source
		}
	}
}
