/*
 * Keeps plug-in descriptions in a list sorted by instance name, and saves or loads it as XML. Add
 * re-sorts after each insert so the name indexer can binary-search. Add also settles a name that
 * is already present: a newer version replaces it, Deserialize drops it silently, and any other
 * call throws. GetRoleCollection returns the entries of one role with exactly one of them marked
 * primary.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using BelneVel.PlugIn;


namespace BelneVel.Loader
{
	public class PlugInCollection : CollectionBase
	{
		/// <summary>
		/// Shared by all instances and true only inside Deserialize, so Add can tell a file load
		/// from a caller's insertion.
		/// </summary>
		private static bool s_bDeserialize;

		public PlugInCollection()
		{
		}

		#region Serialize Methods

		public void Serialize(string fileName)
		{
			// A read-only file would make the StreamWriter fail, so the flag is cleared first.
			RemoveReadOnlyFileAttribute(fileName);
			using (TextWriter writer = new StreamWriter(fileName))
			{
				XmlSerializer serializer = 
					new XmlSerializer(typeof(PlugInCollection));
				serializer.Serialize(writer, this);
			}
		}

		public static PlugInCollection Deserialize(string fileName)
		{
			PlugInCollection serializeObject = null;
			XmlTextReader reader = 
				new XmlTextReader(fileName);
			reader.XmlResolver = null;
			try
			{
				XmlSerializer serializer = 
					new XmlSerializer(typeof(PlugInCollection));
				s_bDeserialize = true;
				serializeObject = serializer.Deserialize(reader) as PlugInCollection;
			}
			finally
			{
				s_bDeserialize = false;
				reader.Close();
			}
			return serializeObject;
		}

		private void RemoveReadOnlyFileAttribute(string fileName)
		{
			if (File.Exists(fileName))
			{
				FileAttributes attributes = File.GetAttributes(fileName);
				if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					attributes &= ~FileAttributes.ReadOnly;
					File.SetAttributes(fileName, attributes);
				}
			}
		}

		#endregion
		
		#region Properties

		public PlugInData this[int index]
		{
			get 
			{
				return (PlugInData)this.InnerList[index];
			}
		}

		public PlugInData this[string name]
		{
			get 
			{
				// BinarySearch compares each stored PlugInData with the string, and CompareTo
				// matches that string against the instance name ignoring case, so upper-casing
				// does not change the result; the search needs the sorted order that Add keeps.
				int i = this.InnerList.BinarySearch(name.ToUpper(CultureInfo.InvariantCulture));

				if(i >= 0)
				{
					return this[i];
				}
				return null;
			}
		}

		public PlugInData this[IPlugIn plugin]
		{
			get 
			{
				for(int n = 0; n < this.Count; n++)
				{
					if(this[n].PlugIn == plugin)
					{
						return this[n];
					}
				}
				return null;
			}
		}

		#endregion
		
		#region Methods

		public void Add(PlugInData piData)
		{
			Add(piData, false);
		}

		public void Add(PlugInData piData, bool replace)
		{
			PlugInData pid = this[piData.Name];
			if(pid != null)
			{
				if(replace)
				{
					// Replaces only when the stored entry has no version or an older one; e.g.
					// stored 1.2 and new 1.3 replaces, while new 1.2 or 1.1 keeps the old entry.
					if(pid.version == null || pid.version < piData.version)
					{
						this.InnerList.Remove(pid);
					}
					else
					{
						return;
					}
				}
				else
				{
					if(s_bDeserialize)
					{
						return;
					}
					throw new ArgumentException(
						"PlugInData allready exist", piData.Name);
				}
			}
			this.InnerList.Add(piData);
			this.InnerList.Sort();
		}

		public void CopyTo(PlugInData[] array, int index)
		{
			this.InnerList.CopyTo(array, index);
		}

		public void AddRange(PlugInData[] datas)
		{
			AddRange(datas, false);
		}

		public void AddRange(PlugInData[] datas, bool replace)
		{
			for (int n = 0; n < datas.Length; n++)
			{
				this.Add(datas[n], replace);
			}
		}

		public void AddRange(PlugInCollection datas)
		{
			AddRange(datas, false);
		}

		public void AddRange(PlugInCollection datas, bool replace)
		{
			for (int n = 0; n < datas.Count; n++)
			{
				this.Add(datas[n], replace);
			}
		}


		public PlugInCollection GetRoleCollection(PlugInRole role)
		{
			PlugInCollection col = new PlugInCollection();
			int firstPrimaryIndex = -1;
			for(int i = 0; i < this.Count; i++)
			{
				if(this[i].Role == role)
				{
					// Only the first primary entry in list order keeps the flag; later ones are
					// cleared on the shared objects, so this collection sees the change too.
					if(this[i].PrimaryRole)
					{
						if(firstPrimaryIndex > -1)
						{
							this[i].PrimaryRole = false;
						}
						else
						{
							firstPrimaryIndex = i;
						}
					}
					col.Add(this[i]);
				}
			}
			if(col.Count > 0 && firstPrimaryIndex == -1)
			{
				col[0].PrimaryRole = true;
			}
			return col;
		}

		#endregion
	}
}
