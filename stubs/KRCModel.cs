// Stand-in for the host program's model (namespace BelneVel.KRCModel): the contract the loader
// uses, and KRCModelStandIn, the model a host hands in.
using System;
using System.Collections;
using System.IO;
using BelneVel.KRCModel.Messages;

namespace BelneVel.KRCModel
{
	public interface IKRCModel
	{
		void AddService(Type serviceType, object service);
		string ExpandMetaPath(string path);
		IMessages Messages { get; }
	}

	public class KRCException : Exception
	{
		public readonly MessageData MessageData;

		public KRCException(MessageData messageData, string text, Exception innerException)
			: base(text == null || text == "" ? messageData.Text : text, innerException)
		{
			MessageData = messageData;
		}

		public KRCException(MessageData messageData, string text)
			: this(messageData, text, null)
		{
		}
	}

	public class KRCModelStandIn : IKRCModel, IMessages
	{
		public readonly Hashtable Services = new Hashtable();
		private string installationDir;

		public KRCModelStandIn(string installationDir)
		{
			this.installationDir = installationDir;
		}

		public void AddService(Type serviceType, object service)
		{
			Services[serviceType] = service;
		}

		public string ExpandMetaPath(string path)
		{
			return path.Replace("%InstallationDir%", installationDir).Replace('\\', Path.DirectorySeparatorChar);
		}

		public IMessages Messages
		{
			get { return this; }
		}

		public MessageData CreateMessage(MessageData.MessageTypes type, string source, int number, string module, string key, string[] arguments)
		{
			return new MessageData(type, source, number, module, key, arguments);
		}
	}
}

namespace BelneVel.KRCModel.Messages
{
	public interface IMessages
	{
		MessageData CreateMessage(MessageData.MessageTypes type, string source, int number, string module, string key, string[] arguments);
	}

	public class MessageData
	{
		public enum MessageTypes { System }

		public readonly MessageTypes Type;
		public readonly string Source;
		public readonly int Number;
		public readonly string Module;
		public readonly string Key;
		public readonly string[] Arguments;

		public MessageData(MessageTypes type, string source, int number, string module, string key, string[] arguments)
		{
			Type = type;
			Source = source;
			Number = number;
			Module = module;
			Key = key;
			Arguments = arguments;
		}

		/// <summary>
		/// Reads like "PIL 7 PlugInUnkown: Foo".
		/// </summary>
		public string Text
		{
			get { return string.Format("{0} {1} {2}: {3}", Module, Number, Key, string.Join(", ", Arguments)); }
		}
	}
}

namespace BelneVel.KRCModel.Commands
{
	/// <summary>
	/// A command a plug-in is shown with; nothing in the project reads it.
	/// </summary>
	public class CommandIdentifyer
	{
	}
}
