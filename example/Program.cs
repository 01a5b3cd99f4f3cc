using System;
using System.Drawing;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.Loader;
using BelneVel.PlugIn;

namespace BelneVel.Example
{
	/// <summary>
	/// Does the host program's part: the model, the loader, a window that docks the plug-ins the
	/// loader shows, and a menu that shows them by name.
	/// </summary>
	internal class Program
	{
		private static Form window = new Form();

		/// <summary>
		/// BelneVel.Example.exe [installation folder]; the default is the program's own folder.
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
			string folder = args.Length > 0 ? args[0] : AppDomain.CurrentDomain.BaseDirectory;
			using (PlugInLoader loader = new PlugInLoader(new KRCModelStandIn(folder)))
			{
				IPlugInLoader plugIns = loader;
				loader.OnShowPlugIn = new ShowPlugInEventHandler(OnShowPlugIn);

				ToolStripMenuItem menu = new ToolStripMenuItem("Plug-ins");
				foreach (PlugInRole role in new PlugInRole[] { PlugInRole.Display, PlugInRole.Help })
				{
					foreach (PlugInData pid in plugIns.GetPlugIns(role))
					{
						if (pid.Enabled)
						{
							string name = pid.Name;
							menu.DropDownItems.Add(name, null, delegate { Show(plugIns, name); });
						}
					}
				}
				MenuStrip menuStrip = new MenuStrip();
				menuStrip.Items.Add(menu);
				window.Controls.Add(menuStrip);
				window.MainMenuStrip = menuStrip;
				window.Size = new Size(1000, 700);

				loader.Init();
				Application.Run(window);
			}
		}

		private static void Show(IPlugInLoader plugIns, string name)
		{
			try
			{
				plugIns.ShowPlugIn(name);
			}
			catch (Exception exc)
			{
				MessageBox.Show(window, exc.Message, name);
			}
		}

		/// <summary>
		/// Docks the plug-in's control by its placement and hides the others on that side.
		/// </summary>
		private static void OnShowPlugIn(object sender, ShowPlugInEventArgs ea)
		{
			Control control = (Control)ea.PlugInData.PlugIn;
			DockStyle dock = (DockStyle)Enum.Parse(typeof(DockStyle), ea.PlugInData.DisplayPlacement.ToString());
			foreach (Control other in window.Controls)
			{
				if (other.Dock == dock && other != control)
				{
					other.Hide();
				}
			}
			control.Dock = dock;
			window.Controls.Add(control);
			// In front, so the menu strip is docked first and spans the window.
			control.BringToFront();
			control.Show();
			if (ea.Select)
			{
				control.Select();
			}
			window.Text = ea.PlugInData.Name;
			if (ea.Parameter != null)
			{
				window.Text += " (" + string.Join(", ", ea.Parameter) + ")";
			}
		}
	}
}
