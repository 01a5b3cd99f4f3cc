using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;
using BelneVel.KRCModel.Messages;
using BelneVel.Loader;
using BelneVel.PlugIn;
using BelneVel.Stubs;
using Xunit;

namespace BelneVel.Tests
{
	/// <summary>
	/// A plug-in whose Connect fails.
	/// </summary>
	public class FailingPlugIn : SampleService, IPlugIn
	{
		/// <summary>
		/// The class lists IPlugIn again, so C# maps IPlugIn.Connect to this new method and not to
		/// the one inherited from SampleService; a loader that connects through the interface
		/// therefore always gets the exception.
		/// </summary>
		public new void Connect(IKRCModel model)
		{
			throw new InvalidOperationException("Connect failed");
		}
	}

	public class LoaderTests
	{
		[Fact]
		public void StartRegistersTheLoaderLoadsAutoloadsAndInitializesThem()
		{
			// Broken names an assembly that does not exist and is marked Autoload, so the asserts
			// below also show that Init goes on past an entry that fails. Viewer has no loading
			// type and is only listed.
			using (Host host = new Host(
				Host.Entry("Broken", "No.Type", "loadingType=\"Autoload\"", "Missing.dll"),
				Host.Entry("Panel", Host.Display, "loadingType=\"Autoload\""),
				Host.Entry("Service", Host.Service, "role=\"Service\" loadingType=\"Autoload\""),
				Host.Entry("Viewer", Host.Display)))
			{
				// The loader registers itself with the model as the IPlugInLoader service.
				Assert.Same(host.Loader, host.Model.Services[typeof(IPlugInLoader)]);
				// SampleService adds itself to the model only in Initialized, so this shows that
				// the autoloaded service was both loaded and initialized.
				Assert.Same(host.PlugIns["Service"].PlugIn, host.Model.Services[typeof(SampleService)]);
				// Panel is the only display marked Autoload, and it is the one show request
				// recorded during Init.
				Assert.Equal(new[] { "Panel" }, host.Shown.Select(e => e.PlugInData.Name));
				Assert.Null(host.PlugIns["Viewer"].PlugIn);
			}
		}

		[Fact]
		public void LookupRefusesUnknownAndDisabledNames()
		{
			// Off is listed with loadingType DontUse.
			using (Host host = new Host(Host.Entry("Viewer", Host.Display), Host.Entry("Off", Host.Display, "loadingType=\"DontUse\"")))
			{
				Assert.Equal("Viewer", host.PlugIns["Viewer"].Name);
				Assert.Throws<UnknownPlugInException>(() => host.PlugIns["Foo"]);
				// A listed but disabled name fails differently from an unknown one:
				// InvalidPlugInException with the key PlugInDisabled, not UnknownPlugInException.
				Assert.Equal("PlugInDisabled", Assert.Throws<InvalidPlugInException>(() => host.PlugIns["Off"]).MessageData.Key);
			}
		}

		[Fact]
		public void LoadConstructsConnectsAndKeepsOneInstance()
		{
			using (Host host = new Host(
				Host.Entry("Viewer", Host.Display, "displaymode=\"Maximized\" displaystyle=\"Border\""),
				Host.Entry("Service", Host.Service, "role=\"Service\"")))
			{
				PlugInData viewer = host.PlugIns.Load("Viewer");
				SampleDisplay display = Assert.IsType<SampleDisplay>(viewer.PlugIn);
				// The displaymode and displaystyle attributes of the entry reach the constructor
				// argument and the DisplayStyle property of the display. In SampleDisplay, Border
				// also switches the control to a fixed single border.
				Assert.Equal(DispMode.Maximized, display.DisplayMode);
				Assert.Equal(DisplayStyleFlags.Border, display.DisplayStyle);
				Assert.Equal("Viewer", display.Name);
				// Loading an entry that is already loaded returns the same PlugInData and keeps
				// the same instance.
				Assert.Same(viewer, host.PlugIns.Load(viewer));
				Assert.Same(display, viewer.PlugIn);

				PlugInData service = host.PlugIns.Load(host.PlugIns["Service"]);
				Assert.Equal("Service", service.PlugIn.Name);
				// Initialized is called here by hand, because SampleService adds itself to the
				// model only in Initialized.
				service.PlugIn.Initialized();
				Assert.Same(service.PlugIn, host.Model.Services[typeof(SampleService)]);
			}
		}

		[Fact]
		public void LoadFailuresGiveTheirMessageCodes()
		{
			using (Host host = new Host(
				Host.Entry("NoType", "BelneVel.Stubs.Nothing"),
				Host.Entry("NoPlugIn", "BelneVel.KRCModel.KRCModelStandIn"),
				Host.Entry("Failing", "BelneVel.Tests.FailingPlugIn", "", "BelneVel.Tests.dll")))
			{
				// The exception from Connect reaches the caller as it is, and a second Load tries
				// again.
				Assert.Throws<InvalidOperationException>(() => host.PlugIns.Load("Failing"));
				Assert.Throws<InvalidOperationException>(() => host.PlugIns.Load("Failing"));
				// After the failed Connect the entry keeps no plug-in instance.
				Assert.Null(host.PlugIns["Failing"].PlugIn);
				// The type name does not exist in the stub assembly, which gives message number 4.
				Assert.Equal(4, Assert.Throws<InvalidPlugInException>(() => host.PlugIns.Load("NoType")).MessageData.Number);
				// KRCModelStandIn exists but does not implement IPlugIn, which gives message
				// number 5.
				Assert.Equal(5, Assert.Throws<InvalidPlugInException>(() => host.PlugIns.Load("NoPlugIn")).MessageData.Number);
			}
		}

		[Fact]
		public void EveryShowOverloadReachesTheHostAndMakesThePlugInCurrent()
		{
			using (Host host = new Host(Host.Entry("Viewer", Host.Display), Host.Entry("Other", Host.Display, "primaryRole=\"true\"")))
			{
				IPlugInLoader p = host.PlugIns;
				PlugInData viewer = p["Viewer"];
				object[] parameter = { "a" };
				CommandIdentifyer command = new CommandIdentifyer();
				// Twelve overloads: by name and by PlugInData, each with nothing, a parameter
				// array or a command, and each with and without the select flag. The row lists the
				// parameter, command and select value that the handler must receive, and select is
				// true wherever no flag is passed.
				var calls = new (Action show, object[] parameter, CommandIdentifyer command, bool select)[]
				{
					(() => p.ShowPlugIn("Viewer"), null, null, true),
					(() => p.ShowPlugIn("Viewer", false), null, null, false),
					(() => p.ShowPlugIn("Viewer", parameter), parameter, null, true),
					(() => p.ShowPlugIn("Viewer", parameter, false), parameter, null, false),
					(() => p.ShowPlugIn("Viewer", command), null, command, true),
					(() => p.ShowPlugIn("Viewer", command, false), null, command, false),
					(() => p.ShowPlugIn(viewer), null, null, true),
					(() => p.ShowPlugIn(viewer, false), null, null, false),
					(() => p.ShowPlugIn(viewer, parameter), parameter, null, true),
					(() => p.ShowPlugIn(viewer, parameter, false), parameter, null, false),
					(() => p.ShowPlugIn(viewer, command), null, command, true),
					(() => p.ShowPlugIn(viewer, command, false), null, command, false),
				};
				foreach (var call in calls)
				{
					host.Shown.Clear();
					call.show();
					ShowPlugInEventArgs e = Assert.Single(host.Shown);
					Assert.Same(viewer, e.PlugInData);
					// Assert.Same: the handler gets the very array and command object that were
					// passed in.
					Assert.Same(call.parameter, e.Parameter);
					Assert.Same(call.command, e.Command);
					Assert.Equal(call.select, e.Select);
				}
				Assert.IsType<SampleDisplay>(viewer.PlugIn);
				// Showing also loads the display and makes it current for its role, even though
				// Other is the primary one.
				Assert.Same(viewer, p.GetCurrentPlugIn(PlugInRole.Display));
			}
		}

		[Fact]
		public void ServicesAndNonDisplaysAreNotShown()
		{
			using (Host host = new Host(
				Host.Entry("Service", Host.Service, "role=\"Service\""),
				Host.Entry("NoDisplay", Host.Service)))
			{
				// An entry with role Service is refused with the key ServicesCannotBeShown.
				Assert.Equal("ServicesCannotBeShown", Assert.Throws<InvalidPlugInException>(() => host.PlugIns.ShowPlugIn("Service")).MessageData.Key);
				// NoDisplay has the default role but a type that is not a display, so it is
				// refused with the key PlugInIsNoDisplay.
				Assert.Equal("PlugInIsNoDisplay", Assert.Throws<InvalidPlugInException>(() => host.PlugIns.ShowPlugIn("NoDisplay")).MessageData.Key);
				// Neither refusal reaches the host's show handler.
				Assert.Empty(host.Shown);
			}
		}

		[Fact]
		public void EachRoleHasItsPlugInsAndOnePrimary()
		{
			using (Host host = new Host(
				Host.Entry("A", Host.Display),
				Host.Entry("B", Host.Display, "primaryRole=\"true\""),
				Host.Entry("C", Host.Display, "primaryRole=\"true\""),
				Host.Entry("H", Host.Display, "role=\"Help\""),
				Host.Entry("S", Host.Service, "role=\"Service\"")))
			{
				IPlugInLoader p = host.PlugIns;
				// H (Help) and S (Service) are left out of the Display list.
				Assert.Equal(new[] { "A", "B", "C" }, p.GetPlugIns(PlugInRole.Display).Select(pid => pid.Name));
				// B and C both claim the primary role; B becomes the primary and C's flag reads
				// false afterwards.
				Assert.Same(p["B"], p.GetPrimaryPlugIn(PlugInRole.Display));
				Assert.False(p["C"].PrimaryRole);
				// H is the only Help entry, so it is the primary for its role without the
				// attribute.
				Assert.Same(p["H"], p.GetPrimaryPlugIn(PlugInRole.Help));
			}
		}

		[Fact]
		public void AnEditorIsFoundByItsExtension()
		{
			const string editorData = "<editorData><extensions><extension>src</extension><extension>dat</extension></extensions></editorData>";
			using (Host host = new Host(Host.Entry("Editor", Host.Display, "", "BelneVel.Stubs.dll", editorData)))
			{
				Assert.Same(host.PlugIns["Editor"], host.PlugIns.GetEditorPlugIn("src"));
				// Matching ignores a leading dot and case: ".DAT" finds the extension listed as
				// dat.
				Assert.Same(host.PlugIns["Editor"], host.PlugIns.GetEditorPlugIn(".DAT"));
				Assert.Null(host.PlugIns.GetEditorPlugIn("txt"));
			}
		}

		[Fact]
		public void TheCurrentPlugInFallsBackToThePrimaryAndItsChangesAreAnnounced()
		{
			using (Host host = new Host(Host.Entry("A", Host.Display, "primaryRole=\"true\""), Host.Entry("B", Host.Display)))
			{
				IPlugInLoader p = host.PlugIns;
				var changed = new System.Collections.Generic.List<PlugInData>();
				p.CurrentPlugInChanged += pid => changed.Add(pid);
				Assert.Same(p["A"], p.GetCurrentPlugIn(PlugInRole.Display));
				// Without a current plug-in, the one-argument call falls back to the primary A,
				// while passing false turns the fallback off and gives null.
				Assert.Null(p.GetCurrentPlugIn(PlugInRole.Display, false));

				p.SetCurrentPlugIn(p["B"]);
				// Setting B a second time is not announced, so changed ends as [B, A].
				p.SetCurrentPlugIn(p["B"]);
				// A plug-in can also be made current by its instance, here the loaded A.
				p.SetCurrentPlugIn(p.Load("A").PlugIn);
				Assert.Same(p["A"], p.GetCurrentPlugIn(PlugInRole.Display, false));
				Assert.Equal(new[] { p["B"], p["A"] }, changed);
				// An instance that belongs to no listed entry is unknown to the loader.
				Assert.Throws<UnknownPlugInException>(() => p.SetCurrentPlugIn(new SampleService()));
			}
		}

		private static void Click(Control display, string button)
		{
			// Single throws if no button, or more than one, has this text; PerformClick raises the
			// button's Click event.
			display.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
		}

		[Fact]
		public void HelpAndShowRequestsOfADisplayAreShown()
		{
			using (Host host = new Host(Host.Entry("Viewer", Host.Display), Host.Entry("Help", Host.Display, "role=\"Help\"")))
			{
				Control viewer = (Control)host.PlugIns.Load("Viewer").PlugIn;
				// SampleDisplay's Help button raises Help with its own name and the key "Index".
				// The loader turns this into a show request for the Help-role plug-in, with the
				// asserted values at index 0 and 2 of the parameter array.
				Click(viewer, "Help");
				ShowPlugInEventArgs help = Assert.Single(host.Shown);
				Assert.Same(host.PlugIns["Help"], help.PlugInData);
				Assert.Equal("Viewer", help.Parameter[0]);
				Assert.Equal("1", help.Parameter[2]);

				// The Show button raises ShowRequest with select true, and the loader shows the
				// display itself. This is the second recorded request, after the help request.
				Click(viewer, "Show");
				Assert.Same(host.PlugIns["Viewer"], host.Shown[1].PlugInData);
				Assert.True(host.Shown[1].Select);
			}
		}

		[Fact]
		public void HelpWithoutAHelpPlugInFails()
		{
			using (Host host = new Host(Host.Entry("Viewer", Host.Display)))
			{
				Control viewer = (Control)host.PlugIns.Load("Viewer").PlugIn;
				// With no Help-role entry listed, the click ends in an ArgumentNullException that
				// comes out of PerformClick.
				Assert.Throws<ArgumentNullException>(() => Click(viewer, "Help"));
			}
		}

		[Fact]
		public void APlugInAddedToTheListWhileRunningIsLoadedAndItsEditorFound()
		{
			string viewer = Host.Entry("Viewer", Host.Display);
			using (Host host = new Host(viewer))
			{
				Assert.Null(host.PlugIns.GetEditorPlugIn("late"));
				// Under the reader's lock, as Save writes, so the watcher's read of the change waits for the write.
				lock (host.Loader.configReader)
				{
					// Late is an autoloaded service with an editor extension; once it is loaded
					// and initialized, SampleService appears in the model's services.
					host.WriteList(viewer, Host.Entry("Late", Host.Service, "role=\"Service\" loadingType=\"Autoload\"", "BelneVel.Stubs.dll",
						"<editorData><extensions><extension>late</extension></extensions></editorData>"));
				}
				Stopwatch watch = Stopwatch.StartNew();
				// The watcher's read is posted to the WindowsFormsSynchronizationContext that Host
				// installs, so it runs only while messages are pumped. Application.DoEvents pumps
				// them every 50 ms, for up to 20 seconds.
				while (host.Model.Services[typeof(SampleService)] == null && watch.Elapsed.TotalSeconds < 20)
				{
					Application.DoEvents();
					Thread.Sleep(50);
				}
				Assert.Same(host.PlugIns["Late"].PlugIn, host.Model.Services[typeof(SampleService)]);
				// The added entry takes part in the editor lookup as well.
				Assert.Same(host.PlugIns["Late"], host.PlugIns.GetEditorPlugIn("late"));
			}
		}

		[Fact]
		public void DisposeReleasesTheListReaderAndClearsTheLoader()
		{
			using (Host host = new Host(Host.Entry("Viewer", Host.Display)))
			{
				// This is the first of two Dispose calls: leaving the using block calls
				// Host.Dispose, which disposes the loader again, so that second call must not
				// throw.
				host.Loader.Dispose();
				Assert.Null(host.Loader.configReader);
				Assert.Null(PlugInLoader.instance);
				// The static instance and model are cleared as well.
				Assert.Null(PlugInLoader.krcModel);
			}
		}

		[Fact]
		public void ErrorsAreBuiltThroughTheModelsMessages()
		{
			using (Host host = new Host(Host.Entry("Missing", "No.Type", "", "Missing.dll")))
			{
				UnknownPlugInException unknown = Assert.Throws<UnknownPlugInException>(() => host.PlugIns["Foo"]);
				Assert.Equal(MessageData.MessageTypes.System, unknown.MessageData.Type);
				Assert.Equal(new[] { "Foo" }, unknown.MessageData.Arguments);
				// No text is given, so the message is MessageData.Text, made of module, number and
				// key followed by ": " and the arguments.
				Assert.Equal("PIL 7 PlugInUnkown: Foo", unknown.Message);

				InvalidPlugInException missing = Assert.Throws<InvalidPlugInException>(() => host.PlugIns.Load("Missing"));
				string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Missing.dll");
				Assert.Equal(3, missing.MessageData.Number);
				// The relative assembly path in the list is resolved against the application's
				// base folder before it is put into the arguments.
				Assert.Equal(new[] { "Missing", "No.Type", path }, missing.MessageData.Arguments);
				// Here an explicit text is given, so it is used as the message instead of
				// MessageData.Text.
				Assert.Equal("Assembly not found", missing.Message);
				Assert.NotNull(missing.InnerException);
				Assert.EndsWith(" : Assembly " + path + ", Type No.Type, Name Missing", missing.ToString());
			}
		}
	}
}
