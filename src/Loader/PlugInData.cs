/*
 * Describes one plug-in: its instance name, type, assembly location, version, and display and
 * loading settings, serialized as XML elements and attributes. The constructors store the assembly
 * path relative to the application base directory when possible, and AssemblyFullPath turns it
 * back into an absolute path. Entries compare by instance name ignoring case, which
 * PlugInCollection relies on for sorting and name lookup. When a live plug-in is attached, Version
 * reads from it and DisplayMode writes through to it.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using BelneVel.PlugIn;


namespace BelneVel.Loader
{
	public class PlugInData : IComparable
	{

		#region Properties

		private string instanceName;
		private string typeName;
		internal Version version;
		private string assemblyPath;
		private DispPlacement displayPlacement;
		private DispMode displayMode;
		private DisplayStyleFlags displayStyle;
		private CmdBarMode commandBarMode = CmdBarMode.Default;

		private PlugInRole role;
		private bool isPrimaryRole;

		private PlugInLoadingType loadingType = PlugInLoadingType.LoadAndDisplay;
		/// <summary>
		/// Not serialized; the configuration list shows such entries as locked in the indeterminate
		/// state.
		/// </summary>
		internal bool isSystem;

		private bool canUnLoad = true;

		internal IPlugIn plugInReference;
		private EditorPlugInData editorPlugInData;

		public PlugInData()
		{
		}

		/// <summary>
		/// Requires the plug-in to be a Control, whose Name becomes the instance name; the
		/// assembly's CodeBase URI is the starting path.
		/// </summary>
		public PlugInData(IPlugIn pi)
			: this(((Control)pi).Name, pi.GetType().FullName, pi.GetType().Assembly.GetName().Version, pi.GetType().Assembly.CodeBase)
		{ 
			plugInReference = pi;
		}

		public PlugInData(string name, string typeName, Version version, string assemblyPath)
		{
			Name = name;
			TypeName = typeName;
			this.version = version;
			AssemblyPath = assemblyPath;
			// The path set just above is resolved to an absolute one and then cut back to
			// relative, so absolute and relative input end up in the same form.
			this.assemblyPath = MakePathRelative(AssemblyFullPath);
			// With a blank name, the last segment of the type name is used; e.g. 'A.B.MainView'
			// gives 'MainView', and a name without dots is used whole.
			if(instanceName.Trim() == "")
			{
				int i = this.typeName.LastIndexOf(".", StringComparison.OrdinalIgnoreCase);
				if(i > -1)
				{
					this.instanceName = this.typeName.Substring(i +1);
				}
				else
					this.instanceName = this.typeName;
			}
		}

		#endregion


		#region IComparable Members

		int IComparable.CompareTo(object obj)
		{
			string cmpName;
			if(obj is PlugInData)
			{
				cmpName = ((PlugInData)obj).Name;
			}
			else 
			{
				cmpName = obj.ToString();
			}
			// Compares against another entry's name or any object's string form, so a plain string
			// name can be searched for.
			return string.Compare(this.instanceName, cmpName, StringComparison.OrdinalIgnoreCase);
		}

		#endregion

#region Xml Serialization Properties

		[XmlElement(IsNullable = false, ElementName = "name")]
		public string Name
		{
			get 
			{
				return instanceName; 
			}
			set 
			{
				instanceName = value; 
			}
		}

		[XmlElement(IsNullable = false, ElementName = "version")]
		public string  Version
		{
			get 
			{
				// Filled lazily from the attached plug-in's assembly; with neither a stored
				// version nor a plug-in, the element is null.
				if (this.version == null) 
				{
					if (plugInReference != null) 
					{
						version = plugInReference.GetType().Assembly.GetName().Version;
					} 
					else 
					{
						return null;
					}
				}
				return version.ToString();
			}
			set 
			{
				version = new Version(value); 
			}
		}

		[XmlElement(IsNullable = false, ElementName = "assemblyPath")]
		public string AssemblyPath
		{
			get 
			{
				return assemblyPath; 
			}
			set 
			{
				assemblyPath = value; 
			}
		}

		private string MakePathRelative(string absolutePath)
		{
			// A path with no colon has no drive or scheme and is taken as already relative.
			int i = absolutePath.IndexOf(":", StringComparison.OrdinalIgnoreCase);
			if(i == -1)
			{
				return absolutePath;
			}
			else
			{
				i = absolutePath.IndexOf(
					AppDomain.CurrentDomain.BaseDirectory,StringComparison.OrdinalIgnoreCase);
				string rel = absolutePath;
				// Only a path that starts with the base directory is shortened; e.g. base C:\App\
				// and C:\App\PlugIns\X.dll give PlugIns\X.dll, while a path elsewhere stays
				// absolute.
				if(i == 0)
				{
					rel = rel.Substring(AppDomain.CurrentDomain.BaseDirectory.Length);
				}
				return rel;
			}
		}

		[XmlIgnore]
		public string AssemblyFullPath
		{
			get 
			{ 
				//return absolute assembly path from relative
				string curdir = Directory.GetCurrentDirectory();
				// The current directory is switched so a relative path resolves against the
				// application base, and it is restored in finally even on failure.
				Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
				string adFullPath = assemblyPath;
				int i = adFullPath.IndexOf("///", StringComparison.OrdinalIgnoreCase);
				if(i > -1)
				{
					adFullPath = adFullPath.Substring(i + 3);
				}
				string assemblyFullPath = "";
				try
				{
					DirectoryInfo file = new DirectoryInfo(adFullPath);
					assemblyFullPath = file.FullName;
				}
				catch
				{
					// A path that cannot be parsed yields an empty string rather than an
					// exception.
					assemblyFullPath = "";
				}
				finally
				{
					Directory.SetCurrentDirectory(curdir);
				}
				return assemblyFullPath;
			} 
		}

		[XmlElement(ElementName = "typeName")]
		public string TypeName
		{
			get 
			{
				return typeName; 
			}
			set 
			{
				typeName = value; 
			}
		}

		[XmlAttribute(AttributeName = "commandBarMode")]
		public CmdBarMode CommandBarMode
		{
			get { return commandBarMode; }
			set { commandBarMode = value; }
		}

		[XmlAttribute(AttributeName = "placement")]
		public DispPlacement DisplayPlacement
		{
			get 
			{
				return displayPlacement; 
			}
			set 
			{
				displayPlacement = value; 
			}
		}
		
		[XmlAttribute(AttributeName = "displaymode")]
		public DispMode DisplayMode
		{
			get 
			{
				return displayMode; 
			}
			set 
			{
				displayMode = value; 
				// Pushes the new mode to the loaded display plug-in at once.
				if(PlugInDisplay != null)PlugInDisplay.DisplayMode = displayMode;
			}
		}

		[XmlAttribute(AttributeName = "displaystyle")]
		public DisplayStyleFlags DisplayStyle
		{
			get 
			{
				return displayStyle; 
			}
			set 
			{
				displayStyle = value; 
			}
		}

		[XmlAttribute(AttributeName = "role")]
		public PlugInRole Role
		{
			get { return role; }
			set { role = value; }
		}

		[XmlAttribute(AttributeName = "primaryRole")]
		public bool PrimaryRole
		{
			get { return isPrimaryRole; }
			set { isPrimaryRole = value; }
		}

		[XmlAttribute(AttributeName = "loadingType")]
		public PlugInLoadingType LoadingType
		{
			get 
			{
				return loadingType; 
			}
			set 
			{
				loadingType = value; 
			}
		}


		[XmlAttribute(AttributeName = "canUnload")]
		public bool CanUnLoad
		{
			get 
			{
				return canUnLoad; 
			}
			set 
			{
				canUnLoad = value; 
			}
		}


		[XmlElement(IsNullable = false, ElementName = "editorData")]
		public EditorPlugInData EditorData
		{
			get 
			{
				return editorPlugInData; 
			}
			set 
			{
				editorPlugInData = value; 
			}
		}


		#endregion


		#region ohne Serialisierung behandelte Properties

		[XmlIgnore]
		public bool Enabled
		{
			get {return loadingType != PlugInLoadingType.DontUse; }
		}


		[XmlIgnore]
		public IPlugIn PlugIn
		{
			get 
			{
				return plugInReference;
			}
		}


		[XmlIgnore]
		public IPlugInDisplay PlugInDisplay
		{
			get 
			{
				return plugInReference as IPlugInDisplay;
			}
		}
	
		#endregion
	}


	public class EditorPlugInData
	{
		[XmlAttribute(AttributeName = "canProgramCorrection")]
		public bool CanProgramCorrection;


		[XmlAttribute(AttributeName = "canDebug")]
		public bool CanDebug;
		
		
		[XmlArrayItem(Type = typeof(string), ElementName = "extension")]
		[XmlArray(ElementName = "extensions")]
		public string[] Extensions = new string[0];

		
		public EditorPlugInData()
		{
		}


		internal EditorPlugInData(PlugInEditorAttribute editorAttrib)
		{
			this.Extensions = editorAttrib.Extensions;
			this.CanDebug = editorAttrib.CanDebug;
			this.CanProgramCorrection = editorAttrib.CanProgramCorrection;
		}
	}

}
