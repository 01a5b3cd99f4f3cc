/*
 * Tests for PlugInCollection: writing it to a file and reading it back, name lookup that ignores
 * case, and the rule that decides when Add may replace an entry with the same name.
 */
using System;
using System.IO;
using System.Linq;
using BelneVel.Loader;
using BelneVel.PlugIn;
using Xunit;

namespace BelneVel.Tests
{
	public class PlugInCollectionTests
	{
		private static PlugInData Data(string name, string version)
		{
			// Each entry differs only by name and version; the type name and assembly path are
			// there so that the entry is complete.
			return new PlugInData { Name = name, TypeName = "T." + name, AssemblyPath = "x.dll", Version = version };
		}

		[Fact]
		public void TheListFileIsWrittenOverReadOnlyAndReadBackWithoutDuplicates()
		{
			string file = Path.GetTempFileName();
			try
			{
				PlugInCollection col = new PlugInCollection();
				col.Add(Data("b", "1.0"));
				PlugInData a = Data("A", "2.0");
				a.Role = PlugInRole.Help;
				a.EditorData = new EditorPlugInData { Extensions = new[] { "src" } };
				col.Add(a);
				// The target file is made read-only first; Serialize still writes it and clears
				// the flag.
				File.SetAttributes(file, FileAttributes.ReadOnly);

				col.Serialize(file);
				Assert.Equal(0, (int)(File.GetAttributes(file) & FileAttributes.ReadOnly));
				PlugInCollection read = PlugInCollection.Deserialize(file);
				// The entries come back as A then b, not in the order they were added.
				Assert.Equal(new[] { "A", "b" }, read.Cast<PlugInData>().Select(pid => pid.Name));
				// Lookup by name ignores case, so "a" and "B" find A and b.
				Assert.Equal(PlugInRole.Help, read["a"].Role);
				Assert.Equal(new[] { "src" }, read["A"].EditorData.Extensions);
				Assert.Equal("1.0", read["B"].Version);

				// After this edit both entries in the file have the name a (versions 1.0 and 2.0);
				// reading keeps one entry, the one with version 2.0.
				File.WriteAllText(file, File.ReadAllText(file).Replace("<name>b</name>", "<name>a</name>"));
				Assert.Equal("2.0", Assert.Single(PlugInCollection.Deserialize(file).Cast<PlugInData>()).Version);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void AddReplacesAnEntryOnlyByANewerVersion()
		{
			PlugInCollection col = new PlugInCollection();
			PlugInData first = Data("A", "1.0");
			col.Add(first);
			// A second entry whose name differs only in case is a duplicate, so plain Add throws.
			Assert.Throws<ArgumentException>(() => col.Add(Data("a", "2.0")));
			// With true, an older version (0.5 against 1.0) is ignored and the first entry stays.
			col.Add(Data("a", "0.5"), true);
			Assert.Same(first, col["A"]);
			PlugInData newer = Data("a", "2.0");
			// A newer version (2.0) replaces the entry, and the collection still holds a single
			// item.
			col.Add(newer, true);
			Assert.Same(newer, Assert.Single(col.Cast<PlugInData>()));
		}
	}
}
