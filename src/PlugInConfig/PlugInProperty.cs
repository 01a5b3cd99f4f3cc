/*
 * Shows one PlugInData record as an editable property panel and writes the edits back into that
 * same object. SetPlugInData binds a record and copies it into the controls through Data2Form.
 * Form2Data copies the editable fields back and runs on its own when the control is hidden. System
 * plug-ins get a read-only name and a locked Can Unload box, which OnValidating also guards.
 * SetLangDBTexts swaps the designer captions for localized ones.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using BelneVel.Loader;
using BelneVel.PlugIn;

namespace BelneVel.PlugInConfig
{
	/// <summary>
	/// Summary description for PlugInProperty.
	/// </summary>
	public class PlugInProperty : UserControl
	{
		private GroupBox groupBoxCmdBarMode;
		private CheckBox checkBoxNoMenue;
		private CheckBox checkBoxNoSoftKey;
		private CheckBox checkBoxNoLeft;
		private CheckBox checkBoxNoRight;
		private CheckBox checkBoxNoStatus;
		private Container components = null;
		private Label labelName;
		private Label labelType;
		private Label labelPath;
		private TextBox textBoxName;
		private TextBox textBoxType;
		private TextBox textBoxPath;
		private ComboBox comboBoxPlacement;
		private Label labelPlacement;
		private Label labelMode;
		private ComboBox comboBoxLoadType;
		private Label labelLoadType;
		private CheckBox checkBoxCanUnload;
		private Label labelRole;
		private TextBox textBoxRole;
		private CheckBox checkBoxPrimary;
		private ComboBox comboBoxMode;
		/// <summary>
		/// The record being edited, shared by Data2Form, Form2Data and OnValidating; null until
		/// SetPlugInData is called.
		/// </summary>
		private PlugInData plugInData;


		public PlugInProperty()
		{
			InitializeComponent();

			// The three lists hold enum member names as strings, so selections are set and read
			// back as names rather than as enum values.
			comboBoxPlacement.DataSource = Enum.GetNames(typeof(DispPlacement));
			comboBoxMode.DataSource = Enum.GetNames(typeof(DispMode));
			comboBoxLoadType.DataSource = Enum.GetNames(typeof(PlugInLoadingType));
		}

		/// <summary>
		/// Must run before the control is hidden or validated, since both paths dereference
		/// plugInData.
		/// </summary>
		public void SetPlugInData(PlugInData plugInData)
		{
			this.plugInData = plugInData;
			Data2Form();
			// Applied after Data2Form so system records get a fixed name and cannot have their
			// unload setting changed.
			textBoxName.ReadOnly = this.plugInData.isSystem;
			checkBoxCanUnload.Enabled = !this.plugInData.isSystem;
		}

		protected void Data2Form()
		{
		  textBoxName.Text						 = plugInData.Name;
		  textBoxType.Text						 = plugInData.TypeName;
		  textBoxPath.Text						 = plugInData.AssemblyPath;
		  textBoxRole.Text						 = plugInData.Role.ToString();
		  checkBoxPrimary.Checked			 = plugInData.PrimaryRole;

		  // Works because each list's items are the Enum.GetNames strings, so ToString() of the
		  // value matches one item.
		  comboBoxPlacement.SelectedItem = plugInData.DisplayPlacement.ToString();
		  comboBoxMode.SelectedItem		 = plugInData.DisplayMode.ToString();
		  comboBoxLoadType.SelectedItem  = plugInData.LoadingType.ToString();

		  checkBoxCanUnload.Checked		 = plugInData.CanUnLoad;
		  // Each box reflects one bit of the flag set; for example, NoMenue | NoLeft ticks only
		  // the No Menue and No Left boxes.
		  checkBoxNoMenue.Checked			 = ((plugInData.CommandBarMode & CmdBarMode.NoMenue) == CmdBarMode.NoMenue);
		  checkBoxNoSoftKey.Checked		 = ((plugInData.CommandBarMode & CmdBarMode.NoSoftkey) == CmdBarMode.NoSoftkey);
		  checkBoxNoLeft.Checked			 = ((plugInData.CommandBarMode & CmdBarMode.NoLeft) == CmdBarMode.NoLeft);
		  checkBoxNoRight.Checked			 = ((plugInData.CommandBarMode & CmdBarMode.NoRight) == CmdBarMode.NoRight);
		  checkBoxNoStatus.Checked		 = ((plugInData.CommandBarMode & CmdBarMode.NoStatus) == CmdBarMode.NoStatus);
		}

		internal void Form2Data()
		{
		  // Reset to NORMAL first so that boxes cleared by the user drop their bits instead of
		  // keeping old ones.
		  plugInData.CommandBarMode= CmdBarMode.NORMAL;
		  if (checkBoxNoMenue.Checked)	plugInData.CommandBarMode = plugInData.CommandBarMode | CmdBarMode.NoMenue;
		  if (checkBoxNoSoftKey.Checked) plugInData.CommandBarMode = plugInData.CommandBarMode | CmdBarMode.NoSoftkey;
		  if (checkBoxNoLeft.Checked)	 plugInData.CommandBarMode = plugInData.CommandBarMode | CmdBarMode.NoLeft;
		  if (checkBoxNoRight.Checked)	 plugInData.CommandBarMode = plugInData.CommandBarMode | CmdBarMode.NoRight;
		  if (checkBoxNoStatus.Checked)	 plugInData.CommandBarMode = plugInData.CommandBarMode | CmdBarMode.NoStatus;

		  // Turns the selected name back into the enum value with Enum.Parse.
		  plugInData.DisplayPlacement = (DispPlacement)Enum.Parse(typeof(DispPlacement), comboBoxPlacement.SelectedItem.ToString());
		  plugInData.DisplayMode      = (DispMode)Enum.Parse(typeof(DispMode), comboBoxMode.SelectedItem.ToString());
		  plugInData.LoadingType      = (PlugInLoadingType)Enum.Parse(typeof(PlugInLoadingType), comboBoxLoadType.SelectedItem.ToString());

		  plugInData.CanUnLoad        = checkBoxCanUnload.Checked;
		  plugInData.PrimaryRole      = checkBoxPrimary.Checked;

		  // Type, path and role are display-only and are never written back.
		  plugInData.Name             = textBoxName.Text;
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBoxType = new System.Windows.Forms.TextBox();
			this.labelType = new System.Windows.Forms.Label();
			this.comboBoxMode = new System.Windows.Forms.ComboBox();
			this.checkBoxNoLeft = new System.Windows.Forms.CheckBox();
			this.labelRole = new System.Windows.Forms.Label();
			this.comboBoxLoadType = new System.Windows.Forms.ComboBox();
			this.labelPlacement = new System.Windows.Forms.Label();
			this.labelMode = new System.Windows.Forms.Label();
			this.labelLoadType = new System.Windows.Forms.Label();
			this.checkBoxNoRight = new System.Windows.Forms.CheckBox();
			this.checkBoxNoSoftKey = new System.Windows.Forms.CheckBox();
			this.textBoxPath = new System.Windows.Forms.TextBox();
			this.labelName = new System.Windows.Forms.Label();
			this.checkBoxNoStatus = new System.Windows.Forms.CheckBox();
			this.labelPath = new System.Windows.Forms.Label();
			this.groupBoxCmdBarMode = new System.Windows.Forms.GroupBox();
			this.checkBoxNoMenue = new System.Windows.Forms.CheckBox();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.checkBoxPrimary = new System.Windows.Forms.CheckBox();
			this.checkBoxCanUnload = new System.Windows.Forms.CheckBox();
			this.textBoxRole = new System.Windows.Forms.TextBox();
			this.comboBoxPlacement = new System.Windows.Forms.ComboBox();
			this.groupBoxCmdBarMode.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxType
			// 
			this.textBoxType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxType.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxType.Location = new System.Drawing.Point(72, 40);
			this.textBoxType.Name = "textBoxType";
			this.textBoxType.ReadOnly = true;
			this.textBoxType.Size = new System.Drawing.Size(272, 20);
			this.textBoxType.TabIndex = 4;
			this.textBoxType.TabStop = false;
			this.textBoxType.Text = "";
			// 
			// labelType
			// 
			this.labelType.Location = new System.Drawing.Point(8, 40);
			this.labelType.Name = "labelType";
			this.labelType.Size = new System.Drawing.Size(64, 23);
			this.labelType.TabIndex = 1;
			this.labelType.Text = "Type";
			// 
			// comboBoxMode
			// 
			this.comboBoxMode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxMode.DropDownWidth = 121;
			this.comboBoxMode.Location = new System.Drawing.Point(72, 152);
			this.comboBoxMode.Name = "comboBoxMode";
			this.comboBoxMode.Size = new System.Drawing.Size(145, 21);
			this.comboBoxMode.TabIndex = 9;
			// 
			// checkBoxNoLeft
			// 
			this.checkBoxNoLeft.Location = new System.Drawing.Point(8, 48);
			this.checkBoxNoLeft.Name = "checkBoxNoLeft";
			this.checkBoxNoLeft.Size = new System.Drawing.Size(104, 16);
			this.checkBoxNoLeft.TabIndex = 2;
			this.checkBoxNoLeft.Text = "No Left";
			// 
			// labelRole
			// 
			this.labelRole.Location = new System.Drawing.Point(8, 88);
			this.labelRole.Name = "labelRole";
			this.labelRole.Size = new System.Drawing.Size(64, 23);
			this.labelRole.TabIndex = 2;
			this.labelRole.Text = "Role";
			// 
			// comboBoxLoadType
			// 
			this.comboBoxLoadType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxLoadType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxLoadType.DropDownWidth = 121;
			this.comboBoxLoadType.Location = new System.Drawing.Point(72, 176);
			this.comboBoxLoadType.Name = "comboBoxLoadType";
			this.comboBoxLoadType.Size = new System.Drawing.Size(144, 21);
			this.comboBoxLoadType.TabIndex = 10;
			// 
			// labelPlacement
			// 
			this.labelPlacement.Location = new System.Drawing.Point(8, 128);
			this.labelPlacement.Name = "labelPlacement";
			this.labelPlacement.Size = new System.Drawing.Size(64, 23);
			this.labelPlacement.TabIndex = 11;
			this.labelPlacement.Text = "Placement";
			// 
			// labelMode
			// 
			this.labelMode.Location = new System.Drawing.Point(8, 152);
			this.labelMode.Name = "labelMode";
			this.labelMode.Size = new System.Drawing.Size(64, 23);
			this.labelMode.TabIndex = 11;
			this.labelMode.Text = "Displ. Mode";
			// 
			// labelLoadType
			// 
			this.labelLoadType.Location = new System.Drawing.Point(8, 176);
			this.labelLoadType.Name = "labelLoadType";
			this.labelLoadType.Size = new System.Drawing.Size(64, 23);
			this.labelLoadType.TabIndex = 11;
			this.labelLoadType.Text = "Load Type";
			// 
			// checkBoxNoRight
			// 
			this.checkBoxNoRight.Location = new System.Drawing.Point(8, 64);
			this.checkBoxNoRight.Name = "checkBoxNoRight";
			this.checkBoxNoRight.Size = new System.Drawing.Size(104, 16);
			this.checkBoxNoRight.TabIndex = 3;
			this.checkBoxNoRight.Text = "No Right";
			// 
			// checkBoxNoSoftKey
			// 
			this.checkBoxNoSoftKey.Location = new System.Drawing.Point(8, 32);
			this.checkBoxNoSoftKey.Name = "checkBoxNoSoftKey";
			this.checkBoxNoSoftKey.Size = new System.Drawing.Size(104, 16);
			this.checkBoxNoSoftKey.TabIndex = 1;
			this.checkBoxNoSoftKey.Text = "No Softkey";
			// 
			// textBoxPath
			// 
			this.textBoxPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxPath.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxPath.Location = new System.Drawing.Point(72, 64);
			this.textBoxPath.Name = "textBoxPath";
			this.textBoxPath.ReadOnly = true;
			this.textBoxPath.Size = new System.Drawing.Size(272, 20);
			this.textBoxPath.TabIndex = 5;
			this.textBoxPath.TabStop = false;
			this.textBoxPath.Text = "";
			// 
			// labelName
			// 
			this.labelName.Location = new System.Drawing.Point(8, 16);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(64, 23);
			this.labelName.TabIndex = 0;
			this.labelName.Text = "Name";
			// 
			// checkBoxNoStatus
			// 
			this.checkBoxNoStatus.Location = new System.Drawing.Point(8, 80);
			this.checkBoxNoStatus.Name = "checkBoxNoStatus";
			this.checkBoxNoStatus.Size = new System.Drawing.Size(104, 16);
			this.checkBoxNoStatus.TabIndex = 4;
			this.checkBoxNoStatus.Text = "No Status";
			// 
			// labelPath
			// 
			this.labelPath.Location = new System.Drawing.Point(8, 64);
			this.labelPath.Name = "labelPath";
			this.labelPath.Size = new System.Drawing.Size(64, 23);
			this.labelPath.TabIndex = 2;
			this.labelPath.Text = "Path";
			// 
			// groupBoxCmdBarMode
			// 
			this.groupBoxCmdBarMode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxCmdBarMode.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.checkBoxNoStatus,
																					this.checkBoxNoRight,
																					this.checkBoxNoLeft,
																					this.checkBoxNoSoftKey,
																					this.checkBoxNoMenue});
			this.groupBoxCmdBarMode.Location = new System.Drawing.Point(230, 120);
			this.groupBoxCmdBarMode.Name = "groupBoxCmdBarMode";
			this.groupBoxCmdBarMode.Size = new System.Drawing.Size(120, 104);
			this.groupBoxCmdBarMode.TabIndex = 12;
			this.groupBoxCmdBarMode.TabStop = false;
			this.groupBoxCmdBarMode.Text = "Cmd Bar Mode";
			// 
			// checkBoxNoMenue
			// 
			this.checkBoxNoMenue.Location = new System.Drawing.Point(8, 16);
			this.checkBoxNoMenue.Name = "checkBoxNoMenue";
			this.checkBoxNoMenue.Size = new System.Drawing.Size(104, 16);
			this.checkBoxNoMenue.TabIndex = 0;
			this.checkBoxNoMenue.Text = "No Menue ";
			// 
			// textBoxName
			// 
			this.textBoxName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxName.Location = new System.Drawing.Point(72, 16);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new System.Drawing.Size(272, 20);
			this.textBoxName.TabIndex = 3;
			this.textBoxName.Text = "";
			// 
			// checkBoxPrimary
			// 
			this.checkBoxPrimary.Location = new System.Drawing.Point(232, 88);
			this.checkBoxPrimary.Name = "checkBoxPrimary";
			this.checkBoxPrimary.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.checkBoxPrimary.TabIndex = 7;
			this.checkBoxPrimary.Text = "Primary";
			// 
			// checkBoxCanUnload
			// 
			this.checkBoxCanUnload.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.checkBoxCanUnload.Location = new System.Drawing.Point(8, 200);
			this.checkBoxCanUnload.Name = "checkBoxCanUnload";
			this.checkBoxCanUnload.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.checkBoxCanUnload.Size = new System.Drawing.Size(96, 16);
			this.checkBoxCanUnload.TabIndex = 11;
			this.checkBoxCanUnload.Text = "Can Unload";
			this.checkBoxCanUnload.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating);
			// 
			// textBoxRole
			// 
			this.textBoxRole.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxRole.Location = new System.Drawing.Point(72, 88);
			this.textBoxRole.Name = "textBoxRole";
			this.textBoxRole.ReadOnly = true;
			this.textBoxRole.Size = new System.Drawing.Size(144, 20);
			this.textBoxRole.TabIndex = 6;
			this.textBoxRole.TabStop = false;
			this.textBoxRole.Text = "";
			// 
			// comboBoxPlacement
			// 
			this.comboBoxPlacement.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxPlacement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPlacement.DropDownWidth = 121;
			this.comboBoxPlacement.Items.AddRange(new object[] {
																   "Left",
																   "Right",
																   "Bottom"});
			this.comboBoxPlacement.Location = new System.Drawing.Point(72, 128);
			this.comboBoxPlacement.Name = "comboBoxPlacement";
			this.comboBoxPlacement.Size = new System.Drawing.Size(145, 21);
			this.comboBoxPlacement.TabIndex = 8;
			// 
			// PlugInProperty
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.checkBoxPrimary,
																		  this.labelRole,
																		  this.textBoxRole,
																		  this.checkBoxCanUnload,
																		  this.labelLoadType,
																		  this.comboBoxLoadType,
																		  this.labelMode,
																		  this.labelPlacement,
																		  this.comboBoxMode,
																		  this.groupBoxCmdBarMode,
																		  this.textBoxPath,
																		  this.textBoxType,
																		  this.textBoxName,
																		  this.labelPath,
																		  this.labelType,
																		  this.labelName,
																		  this.comboBoxPlacement});
			this.Name = "PlugInProperty";
			this.Size = new System.Drawing.Size(360, 240);
			this.groupBoxCmdBarMode.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void OnValidating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// For a system plug-in, an unticked box is ticked again and validation is cancelled,
			// so focus stays on the box.
			if (plugInData.isSystem && !checkBoxCanUnload.Checked)
				checkBoxCanUnload.Checked = e.Cancel = true;
		}

		/// <summary>
		/// Hiding the panel commits the edits into plugInData through Form2Data.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			if (!Visible)
				Form2Data();
		}

		/// <summary>
		/// Reads the captions from the PlugInConfiguration resources, one key per label, check box
		/// and group box.
		/// </summary>
		public void SetLangDBTexts()
		{
		  LanguageResources ml = new LanguageResources("PlugInConfiguration");
		  
		  labelPlacement.Text		= ml.GetString("Placement");
		  labelMode.Text			= ml.GetString("DisplMode");
		  labelLoadType.Text		= ml.GetString("LoadType");
		  labelName.Text			= ml.GetString("Name");
		  labelPath.Text			= ml.GetString("Path");
		  labelRole.Text			= ml.GetString("Role");
		  labelType.Text			= ml.GetString("Type");
		  checkBoxPrimary.Text= ml.GetString("Primary");
		  checkBoxCanUnload.Text= ml.GetString("CanUnload");
		  groupBoxCmdBarMode.Text	= ml.GetString("CmdBarMode");
		  checkBoxNoLeft.Text = ml.GetString("NoLeft");
		  checkBoxNoMenue.Text= ml.GetString("NoMenue");
		  checkBoxNoRight.Text= ml.GetString("NoRight");
		  checkBoxNoSoftKey.Text= ml.GetString("NoSoftkey");
		  checkBoxNoStatus.Text= ml.GetString("NoStatus");
		}

	}
}
