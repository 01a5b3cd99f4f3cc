/*
 * Tests the plug-in configuration panel that a Host autoloads from four list entries. Each test
 * starts the host, docks the single shown panel in a form, then drives its PlugInList and
 * PlugInProperty child controls. The first test checks the initial tick states, the edits that
 * follow a selection change, and the list file written when the panel hides; the second checks a
 * read-only entry.
 */
using System.Linq;
using System.Windows.Forms;
using BelneVel.Loader;
using BelneVel.PlugIn;
using BelneVel.PlugInConfig;
using Xunit;

namespace BelneVel.Tests
{
	public class PlugInConfigurationTests
	{
		/// <summary>
		/// The configuration entry autoloads; the other three differ only in loading type, the
		/// second using the default.
		/// </summary>
		private static Host Start()
		{
			return new Host(
				Host.Entry("PlugInConfiguration", "BelneVel.PlugInConfig.PlugInConfiguration", "loadingType=\"Autoload\" placement=\"Right\"", "BelneVel.Loader.dll"),
				Host.Entry("Ticked", Host.Display),
				Host.Entry("Unticked", Host.Display, "loadingType=\"DontUse\""),
				Host.Entry("ByReference", Host.Display, "loadingType=\"AddByReference\""));
		}

		/// <summary>
		/// Docks the panel that the loader showed in a window, as the host does.
		/// </summary>
		private static Form Dock(Host host)
		{
			Form form = new Form();
			// Single() throws unless exactly one plug-in is shown, and the cast throws if that
			// plug-in is not a Control.
			Control panel = (Control)host.Shown.Single().PlugInData.PlugIn;
			panel.Dock = DockStyle.Right;
			form.Controls.Add(panel);
			form.Show();
			return form;
		}

		[Fact]
		public void ThePanelListsThePlugInsShowsTheSelectedOneAndSavesEditsWhenHidden()
		{
			using (Host host = Start())
			using (Form form = Dock(host))
			{
				Control panel = form.Controls[0];
				CheckedListBox list = panel.Controls.OfType<PlugInList>().Single().listBox;
				Control property = panel.Controls.OfType<PlugInProperty>().Single();
				// The expected order is the two autoloaded or system entries (Indeterminate), then
				// Ticked (Checked), then Unticked (Unchecked).
				Assert.Equal(new[] { CheckState.Indeterminate, CheckState.Indeterminate, CheckState.Checked, CheckState.Unchecked },
					Enumerable.Range(0, 4).Select(list.GetItemCheckState).ToArray());

				list.SelectedIndex = 0;
				((ComboBox)property.Controls["comboBoxLoadType"]).SelectedItem = "LoadAndDisplay";
				list.SelectedIndex = 2;
				// The new load type for entry 0 is expected to take effect once the selection
				// moves away from it.
				Assert.Equal(CheckState.Checked, list.GetItemCheckState(0));
				list.SetItemChecked(2, false);
				list.SelectedIndex = 3;
				Assert.Equal("Unticked", property.Controls["textBoxName"].Text);
				// Unticking Ticked is expected to make the host reject lookups of it.
				Assert.Throws<InvalidPlugInException>(() => host.PlugIns["Ticked"]);

				((ComboBox)property.Controls["comboBoxPlacement"]).SelectedItem = "Bottom";
				// Hiding the panel is expected to write the edited entries to host.ListFile, which
				// is read back here.
				panel.Hide();
				PlugInCollection saved = PlugInCollection.Deserialize(host.ListFile);
				Assert.Equal(DispPlacement.Bottom, saved["Unticked"].DisplayPlacement);
				Assert.Equal(PlugInLoadingType.DontUse, saved["Ticked"].LoadingType);
			}
		}

		[Fact]
		public void ASystemPlugInKeepsItsNameAndCanUnload()
		{
			using (Host host = Start())
			using (Form form = Dock(host))
			{
				Control panel = form.Controls[0];
				panel.Controls.OfType<PlugInList>().Single().listBox.SelectedIndex = 1;
				Control property = panel.Controls.OfType<PlugInProperty>().Single();
				// Entry 1 is expected to be a system entry, so its name cannot be edited and its
				// unload option is disabled.
				Assert.True(((TextBox)property.Controls["textBoxName"]).ReadOnly);
				Assert.False(property.Controls["checkBoxCanUnload"].Enabled);
			}
		}
	}
}
