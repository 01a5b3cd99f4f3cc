// Stand-in plug-ins for the loader to load: SampleDisplay, a display with Help and Show buttons,
// and SampleService, a service that offers itself to the model once every plug-in is loaded.
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.PlugIn;

namespace BelneVel.Stubs
{
	public class SampleDisplay : UserControl, IPlugInDisplay
	{
		private Label label = new Label();
		private DispMode displayMode;
		private DisplayStyleFlags displayStyle;

		public event BelneVel.PlugIn.HelpEventHandler Help;
		public event ShowRequestEventHandler ShowRequest;

		public SampleDisplay(DispMode displayMode, CmdBarMode commandBarMode)
		{
			this.displayMode = displayMode;
			Button help = new Button();
			help.Text = "Help";
			help.Dock = DockStyle.Bottom;
			help.Click += delegate { if (Help != null) Help(this, new BelneVel.PlugIn.HelpEventArgs(Name, "Index")); };
			Button show = new Button();
			show.Text = "Show";
			show.Dock = DockStyle.Bottom;
			show.Click += delegate { if (ShowRequest != null) ShowRequest(this, new ShowRequestEventArgs(true)); };
			label.Dock = DockStyle.Fill;
			Controls.AddRange(new Control[] { label, show, help });
		}

		public DispMode DisplayMode
		{
			get { return displayMode; }
			set { displayMode = value; }
		}

		public DisplayStyleFlags DisplayStyle
		{
			get { return displayStyle; }
			set { displayStyle = value; BorderStyle = (value & DisplayStyleFlags.Border) != 0 ? BorderStyle.FixedSingle : BorderStyle.None; }
		}

		public void Connect(IKRCModel model)
		{
			label.Text = Name;
		}

		public void Initialized()
		{
		}
	}

	public class SampleService : IPlugIn
	{
		private string name;
		private IKRCModel model;

		public event BelneVel.PlugIn.HelpEventHandler Help;

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public void Connect(IKRCModel model)
		{
			this.model = model;
		}

		public void Initialized()
		{
			model.AddService(typeof(SampleService), this);
		}
	}
}
