using System.Diagnostics;

namespace BelneVel.Loader
{
	/// <summary>
	/// The loader's trace switches; their levels come from the application's configuration file.
	/// </summary>
	internal class TraceSwitches
	{
		internal static readonly TraceSwitch General = new TraceSwitch("General", "General trace output of the plug-in loader");
	}
}
