/*
 * Defines the loader's exceptions for plug-ins that are invalid or unknown, and the numeric codes
 * they carry. Each exception builds its message through the model's CreateMessage with the "PIL"
 * tag and an enum code. It passes the plug-in's name, type name and full assembly path, or only
 * the name, as message arguments. InvalidPlugInException also keeps those three values so ToString
 * can append them.
 */
using System;
using System.Text;
using BelneVel.KRCModel;

namespace BelneVel.Loader 
{
	public class InvalidPlugInException : KRCException
	{
		private string assemblyPath;
		private string typeName;
		private string instanceName;

		internal InvalidPlugInException(PlugInData pid, Messages msg, string message, Exception innerException)
			: base(PlugInLoader.krcModel.Messages.CreateMessage(BelneVel.KRCModel.Messages.MessageData.MessageTypes.System, "PIL", (int)msg, "PIL", msg.ToString(), new string[] {pid.Name, pid.TypeName, pid.AssemblyFullPath}), message, innerException)
		{
			this.assemblyPath = pid.AssemblyFullPath;
			this.typeName = pid.TypeName;
			this.instanceName = pid.Name;
		}

		internal InvalidPlugInException(PlugInData pid, Messages msg, string message)
			: this(pid, msg, message, null)
		{ 
		}

		internal InvalidPlugInException(PlugInData pid, Messages msg)
			: this(pid, msg, "", null)
		{ 
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(base.ToString());
			if(assemblyPath != null)
			{
				sb.AppendFormat(" : Assembly {0}, Type {1}, Name {2}", assemblyPath, typeName, instanceName);
			}
			return sb.ToString();
		}
	}


	public class UnknownPlugInException : KRCException
	{
		internal UnknownPlugInException(string name):
			base(PlugInLoader.krcModel.Messages.CreateMessage(BelneVel.KRCModel.Messages.MessageData.MessageTypes.System, "PIL", (int)Messages.PlugInUnkown, "PIL", Messages.PlugInUnkown.ToString(), new string[] {name}),"")
		{ 
		}
	}

	/// <summary>
	/// Zusammenfassung für Messages.
	/// </summary>
	internal enum Messages
	{
		/// <summary>
		/// Codes 1 to 8 are errors and the 100 range holds installation notices; each value is
		/// passed as the numeric message id, so renumbering one changes that id.
		/// </summary>
		ServicesCannotBeShown		= 1,
		PlugInIsNoDisplay			= 2,
		AssemblyNotFound			= 3,
		PlugInTypeNotFound			= 4,
		IPlugInInterfaceNotImplemented	= 5,
		PlugInDisabled				= 6,
		PlugInUnkown				= 7,
		PlugInReferencesNotValid	= 8,

		NewPlugInInstalled			= 101,
		NewVersionOfPlugInInstalled	= 102,
		
	}
}
