using System;
using BelneVel.KRCModel.Commands;

namespace BelneVel.Loader
{
	/// <summary>
	/// What the host is asked to show: the plug-in, with its parameters or command, and whether it
	/// is to be selected.
	/// </summary>
	public class ShowPlugInEventArgs : EventArgs
	{
		private PlugInData plugInData;
		private object[] parameter;
		private CommandIdentifyer command;
		private bool select;

		public ShowPlugInEventArgs(PlugInData pid, bool select)
		{
			this.plugInData = pid;
			this.select = select;
		}

		public ShowPlugInEventArgs(PlugInData pid, object[] parameter, bool select)
			: this(pid, select)
		{
			this.parameter = parameter;
		}

		public ShowPlugInEventArgs(PlugInData pid, CommandIdentifyer command, bool select)
			: this(pid, select)
		{
			this.command = command;
		}

		public PlugInData PlugInData
		{
			get { return plugInData; }
		}

		public object[] Parameter
		{
			get { return parameter; }
		}

		public CommandIdentifyer Command
		{
			get { return command; }
		}

		public bool Select
		{
			get { return select; }
		}
	}
}
