using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.Loader;
using Xunit;

// The loader keeps static state, and PlugInData.AssemblyFullPath changes the current directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelneVel.Tests
{
	/// <summary>
	/// Does the host program's part: an installation folder with its plug-in list, the model, the
	/// loader, a show handler that keeps what it was asked to show, and Init.
	/// </summary>
	internal class Host : IDisposable
	{
		internal const string Display = "BelneVel.Stubs.SampleDisplay";
		internal const string Service = "BelneVel.Stubs.SampleService";

		internal readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		internal readonly KRCModelStandIn Model;
		internal readonly PlugInLoader Loader;
		internal readonly List<ShowPlugInEventArgs> Shown = new List<ShowPlugInEventArgs>();

		internal Host(params string[] entries)
		{
			Directory.CreateDirectory(Path.Combine(Folder, "Roboter", "Log"));
			WriteList(entries);
			// As in the host program, the loader is created on a window's thread, so what it posts runs there.
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			Model = new KRCModelStandIn(Folder);
			Loader = new PlugInLoader(Model);
			Loader.OnShowPlugIn = (sender, e) => Shown.Add(e);
			Loader.Init();
		}

		internal IPlugInLoader PlugIns => Loader;

		internal string ListFile => Path.Combine(Folder, "Roboter", "Log", "PlugIns.xml");

		internal void WriteList(params string[] entries)
		{
			File.WriteAllText(ListFile, "<ArrayOfPlugInData>" + string.Concat(entries) + "</ArrayOfPlugInData>");
		}

		internal static string Entry(string name, string type, string attributes = "", string assembly = "BelneVel.Stubs.dll", string inner = "")
		{
			return $"<PlugInData {attributes}><name>{name}</name><assemblyPath>{assembly}</assemblyPath><typeName>{type}</typeName>{inner}</PlugInData>";
		}

		public void Dispose()
		{
			Loader.Dispose();
			Directory.Delete(Folder, true);
		}
	}
}
