using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.Loader;
using BelneVel.PlugIn;

namespace BelneVel.PlugInConfig
{
	/// <summary>
	/// The configuration panel: lists every plug-in of the loader's plug-in list and shows the
	/// selected one's properties. Hiding the panel saves the list to the plug-in list file.
	/// </summary>
	public class PlugInConfiguration : UserControl, IPlugInDisplay
	{
		private PlugInList plugInList;
		private PlugInProperty plugInProperty;
		private PlugInData shownPlugInData;
		private DispMode displayMode;
		private DisplayStyleFlags displayStyle;

		public event BelneVel.PlugIn.HelpEventHandler Help;
		public event ShowRequestEventHandler ShowRequest;

		public PlugInConfiguration(DispMode displayMode, CmdBarMode commandBarMode)
		{
			InitializeComponent();
			this.displayMode = displayMode;
			plugInList.listBox.SelectedIndexChanged += new EventHandler(OnSelectedPlugInChanged);
			plugInList.listBox.ItemCheck += new ItemCheckEventHandler(OnItemCheck);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.plugInList = new BelneVel.PlugInConfig.PlugInList();
			this.plugInProperty = new BelneVel.PlugInConfig.PlugInProperty();
			this.SuspendLayout();
			// 
			// plugInList
			// 
			this.plugInList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.plugInList.Name = "plugInList";
			this.plugInList.TabIndex = 0;
			// 
			// plugInProperty
			// 
			this.plugInProperty.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.plugInProperty.Name = "plugInProperty";
			this.plugInProperty.Size = new System.Drawing.Size(360, 240);
			this.plugInProperty.TabIndex = 1;
			// 
			// PlugInConfiguration
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.plugInList,
																		  this.plugInProperty});
			this.Name = "PlugInConfiguration";
			this.Size = new System.Drawing.Size(360, 552);
			this.ResumeLayout(false);

		}

		#region IPlugInDisplay

		public DispMode DisplayMode
		{
			get { return displayMode; }
			set { displayMode = value; }
		}

		public DisplayStyleFlags DisplayStyle
		{
			get { return displayStyle; }
			set { displayStyle = value; }
		}

		public void Connect(IKRCModel model)
		{
			plugInProperty.SetLangDBTexts();
			plugInList.SetDataSource(PlugInLoader.instance.configReader.PlugIns);
		}

		public void Initialized()
		{
		}

		#endregion

		#region events

		/// <summary>
		/// The edits of the entry shown so far are written back before the selected one is shown.
		/// </summary>
		private void OnSelectedPlugInChanged(object sender, EventArgs e)
		{
			PlugInData pid = plugInList.listBox.SelectedItem as PlugInData;
			if (pid == null || pid == shownPlugInData)
			{
				return;
			}
			if (shownPlugInData != null)
			{
				plugInProperty.Form2Data();
			}
			shownPlugInData = pid;
			plugInProperty.SetPlugInData(pid);
			plugInList.RefreshItemCheckStates();
		}

		/// <summary>
		/// The list has already set the loading type of a ticked or unticked entry; the shown entry is
		/// shown again, so the next write-back keeps that loading type.
		/// </summary>
		private void OnItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (plugInList.listBox.Items[e.Index] == shownPlugInData)
			{
				plugInProperty.SetPlugInData(shownPlugInData);
			}
		}

		#endregion

		/// <summary>
		/// Hiding the panel writes the shown entry back and saves the list. The property page is
		/// not told of its parent's hiding on every runtime, so the panel writes back itself.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (!Visible && shownPlugInData != null)
			{
				plugInProperty.Form2Data();
				PlugInLoader.instance.configReader.Save();
			}
		}
	}
}
