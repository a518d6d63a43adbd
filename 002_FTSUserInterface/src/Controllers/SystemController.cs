/*
 * Passes a file name and arguments straight to Process.Start to launch a program.
 */
namespace FTSUserInterface.Controllers
{
	using System.Diagnostics;

	internal sealed class SystemController : ISystemController
	{
		public void StartProcess(string fileName, string arguments)
		{
			Process.Start(fileName, arguments);
		}
	}
}
