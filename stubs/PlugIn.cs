// Stand-in for the host program's plug-in contract (namespace BelneVel.PlugIn): only the members
// that the loader and its configuration controls use.
using System;
using BelneVel.KRCModel;

namespace BelneVel.PlugIn
{
	public enum PlugInRole { Display, Service, Help }

	public enum DispPlacement { Left, Right, Bottom }

	public enum DispMode { Normal, Maximized }

	[Flags]
	public enum DisplayStyleFlags { None = 0, Border = 1 }

	[Flags]
	public enum CmdBarMode { NORMAL = 0, NoMenue = 1, NoSoftkey = 2, NoLeft = 4, NoRight = 8, NoStatus = 16, Default = 32 }

	public enum PlugInLoadingType { LoadAndDisplay, Autoload, AddByReference, DontUse }

	public delegate void HelpEventHandler(object sender, HelpEventArgs e);

	public delegate void ShowRequestEventHandler(object sender, ShowRequestEventArgs e);

	public class HelpEventArgs : EventArgs
	{
		public readonly string Module;
		public readonly string Key;

		public HelpEventArgs(string module, string key)
		{
			Module = module;
			Key = key;
		}
	}

	public class ShowRequestEventArgs : EventArgs
	{
		public readonly bool Select;

		public ShowRequestEventArgs(bool select)
		{
			Select = select;
		}
	}

	public interface IPlugIn
	{
		string Name { get; set; }
		event HelpEventHandler Help;
		void Connect(IKRCModel model);
		void Initialized();
	}

	/// <summary>
	/// A display is a Windows Forms control with a public constructor (DispMode, CmdBarMode).
	/// </summary>
	public interface IPlugInDisplay : IPlugIn
	{
		DispMode DisplayMode { get; set; }
		DisplayStyleFlags DisplayStyle { get; set; }
		event ShowRequestEventHandler ShowRequest;
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class PlugInEditorAttribute : Attribute
	{
		public string[] Extensions = new string[0];
		public bool CanDebug;
		public bool CanProgramCorrection;
	}

	/// <summary>
	/// The host's language text database is not rebuilt: each key is answered with the key itself.
	/// </summary>
	public class LanguageResources
	{
		public LanguageResources(string table)
		{
		}

		public string GetString(string key)
		{
			return key;
		}
	}
}
