/*
 * Shows plug-in descriptions in a checked list where the check state edits each entry's loading
 * type: checked means LoadAndDisplay and unchecked means DontUse. System entries and
 * AddByReference entries are shown indeterminate and cannot be toggled. RefreshItemCheckStates
 * rebuilds the states from the data and sets the refreshing flag so its own changes pass the lock
 * in OnItemCheck. It runs on binding, on load and whenever the control becomes visible.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BelneVel.Loader;
using BelneVel.PlugIn;

namespace BelneVel.PlugInConfig
{
	public class PlugInList : UserControl
	{
		internal CheckedListBox listBox;
		/// <summary>
		/// True only while RefreshItemCheckStates runs, letting it set states that users are
		/// blocked from changing.
		/// </summary>
		private bool refreshing;

		private System.ComponentModel.Container components;

		#region Construction & Initialisation

		public PlugInList()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listBox = new System.Windows.Forms.CheckedListBox();
			this.SuspendLayout();
			// 
			// listBox
			// 
			this.listBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.listBox.BackColor = SystemColors.Window;
			this.listBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listBox.Name = "listBox";
			this.listBox.Size = new System.Drawing.Size(288, 306);
			this.listBox.TabIndex = 0;
			this.listBox.SelectedIndexChanged += new System.EventHandler(this.listBox_SelectedIndexChanged);
			this.listBox.ItemCheck += new ItemCheckEventHandler(OnItemCheck);
			// 
			// PlugInList
			// 
			this.BackColor = SystemColors.Window;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.listBox});
			this.Name = "PlugInList";
			this.Size = new System.Drawing.Size(288, 312);
			this.ResumeLayout(false);

		}
		#endregion

		#region events
		private void OnItemCheck(object sender, ItemCheckEventArgs e)
		{
			// only RefreshItemCheckStates can change a locked box
			if(e.CurrentValue == CheckState.Indeterminate && !refreshing)
			{
				// Forcing the new value back to indeterminate cancels the user's click on a locked
				// entry.
				e.NewValue = CheckState.Indeterminate;
				return;
			}

			PlugInData pid = listBox.Items[e.Index] as PlugInData;
			if(pid != null)
			{
				switch(e.NewValue)
				{
					// Indeterminate leaves the loading type as it is, so refreshing a system or
					// AddByReference entry does not rewrite it.
					case CheckState.Indeterminate :
					{
						break;
					}
					case CheckState.Unchecked :
					{
						pid.LoadingType = PlugInLoadingType.DontUse;
						break;
					}
					case CheckState.Checked :
					{
						pid.LoadingType = PlugInLoadingType.LoadAndDisplay;
						break;
					}
					default : break;
				}
			}
		}

		internal void SetDataSource(PlugInCollection plugInCollection)
		{
			// Clearing the source first makes the list rebind even when it already holds the
			// collection passed in.
			listBox.DataSource = null;
			listBox.DataSource = plugInCollection;
			listBox.DisplayMember = "Name";
			RefreshItemCheckStates();
		}

		internal void RefreshItemCheckStates()
		{
			refreshing = true;
			for(int i = 0; i < listBox.Items.Count; i++)
			{
				PlugInData pid = listBox.Items[i] as PlugInData;
				if(pid.isSystem)
				{
					listBox.SetItemCheckState(i, CheckState.Indeterminate);
				}
				else
				{
					switch(pid.LoadingType)
					{
						case PlugInLoadingType.DontUse     :
						{
							listBox.SetItemCheckState(i, CheckState.Unchecked);
							break;
						}
						case PlugInLoadingType.LoadAndDisplay:
						{
							listBox.SetItemCheckState(i, CheckState.Checked);
							break;
						}
						case PlugInLoadingType.AddByReference:
						{
							listBox.SetItemCheckState(i, CheckState.Indeterminate);
							break;
						}
					}
				}
			}
			refreshing = false;
		}

		private void listBox_SelectedIndexChanged(object sender, EventArgs e)
		{
		
		}

		#endregion

		#region Overrides
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			RefreshItemCheckStates();
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			if(this.Visible)
			{
				RefreshItemCheckStates();
			}
			this.Select();
		}
		#endregion
	}
}
