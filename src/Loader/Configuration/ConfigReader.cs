using System;
using System.Collections;
using System.IO;
using System.Threading;

namespace BelneVel.Loader.Configuration
{
	/// <summary>
	/// Reads the plug-in list file PlugIns.xml in the given folder and watches it: entries added to
	/// the file while the loader runs are added to the list and announced through PlugInAdded, on
	/// the thread that created the reader.
	/// </summary>
	internal class ConfigReader : IDisposable
	{
		private string fileName;
		private PlugInCollection plugIns;
		private FileSystemWatcher watcher;
		private SynchronizationContext context;

		internal event CurrentPlugInChangedHandler PlugInAdded;

		internal ConfigReader(string path)
		{
			fileName = Path.Combine(path, "PlugIns.xml");
			context = SynchronizationContext.Current;
			plugIns = Read();
			if (Directory.Exists(path))
			{
				watcher = new FileSystemWatcher(path, "PlugIns.xml");
				watcher.Changed += new FileSystemEventHandler(OnFileChanged);
				watcher.Created += new FileSystemEventHandler(OnFileChanged);
				watcher.EnableRaisingEvents = true;
			}
		}

		internal PlugInCollection PlugIns
		{
			get { return plugIns; }
		}

		/// <summary>
		/// No file gives an empty list. Entries whose assembly is the loader's own are system plug-ins.
		/// </summary>
		private PlugInCollection Read()
		{
			if (!File.Exists(fileName))
			{
				return new PlugInCollection();
			}
			PlugInCollection col = PlugInCollection.Deserialize(fileName);
			// The code base, not the location, which may be a shadow copy.
			string ownPath = new Uri(typeof(ConfigReader).Assembly.CodeBase).LocalPath;
			foreach (PlugInData pid in col)
			{
				pid.isSystem = string.Compare(pid.AssemblyFullPath, ownPath, StringComparison.OrdinalIgnoreCase) == 0;
			}
			return col;
		}

		/// <summary>
		/// The distinct folders of the listed assembly paths, as stored.
		/// </summary>
		internal string[] GetSearchPaths()
		{
			ArrayList paths = new ArrayList();
			foreach (PlugInData pid in plugIns)
			{
				string path = Path.GetDirectoryName(pid.AssemblyPath);
				if (path != null && !paths.Contains(path))
				{
					paths.Add(path);
				}
			}
			return (string[])paths.ToArray(typeof(string));
		}

		/// <summary>
		/// Writes the plug-in list back to the plug-in list file. The watcher reads it under the same
		/// lock, as a read that the write's own change starts would make the write fail.
		/// </summary>
		internal void Save()
		{
			lock (this)
			{
				plugIns.Serialize(fileName);
			}
		}

		private void OnFileChanged(object sender, FileSystemEventArgs e)
		{
			PlugInCollection read;
			try
			{
				lock (this)
				{
					read = Read();
				}
			}
			catch (Exception)
			{
				// The file is still being written: its next change reads it again.
				return;
			}
			if (context != null)
			{
				context.Post(new SendOrPostCallback(AddNew), read);
			}
			else
			{
				AddNew(read);
			}
		}

		private void AddNew(object state)
		{
			foreach (PlugInData pid in (PlugInCollection)state)
			{
				if (plugIns[pid.Name] == null)
				{
					plugIns.Add(pid);
					if (PlugInAdded != null)
					{
						PlugInAdded(pid);
					}
				}
			}
		}

		public void Dispose()
		{
			if (watcher != null)
			{
				watcher.Dispose();
				watcher = null;
			}
		}
	}
}
