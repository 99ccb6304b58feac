/*
 * Tests that an Alteryx installation is found from registry entries and that its
 * DefaultSettings.xml tool box can be edited. A fake registry built from in-memory keys goes to
 * AlteryxInstallationFinder, and the folder it returns feeds AlteryxInstance.Create. A tool group
 * and a node are added and saved, then the file is reloaded as XML and checked. A fresh instance
 * then removes them. Everything lives in a new temporary folder that the test deletes at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Wellano.Setup.Alteryx;
using Xunit;

namespace Wellano.Tests.Setup
{
	public class AlteryxTests
	{
		private sealed class FakeKey : IRegistryKey
		{
			/// <summary>
			/// Sub-key names are looked up case-insensitively, as registry names are, while value
			/// names are matched exactly.
			/// </summary>
			private readonly Dictionary<string, FakeKey> subKeys = new Dictionary<string, FakeKey>(StringComparer.OrdinalIgnoreCase);
			private readonly Dictionary<string, object> values = new Dictionary<string, object>();

			public FakeKey Add(string path, string name, object value)
			{
				// The path is split on backslashes with empty parts dropped, and each part is
				// found or created in turn. For example, Add(@"A\B", "V", 1) makes A under this
				// key and B under A, then sets V on B.
				var key = path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)
					.Aggregate(this, (parent, part) => parent.subKeys.TryGetValue(part, out var child) ? child : parent.subKeys[part] = new FakeKey());
				key.values[name] = value;
				// The root is returned, not the leaf, so calls can be chained to fill one tree.
				return this;
			}

			/// <summary>
			/// Walks the same way as Add but creates nothing: once a part is missing the key
			/// becomes null and stays null through the rest. An empty name returns this key itself.
			/// </summary>
			public IRegistryKey OpenSubKey(string name) =>
				name.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)
					.Aggregate(this, (key, part) => key != null && key.subKeys.TryGetValue(part, out var child) ? child : null);

			public string[] GetSubKeyNames() => subKeys.Keys.ToArray();

			public object GetValue(string name) => values.TryGetValue(name, out var value) ? value : null;

			public void Dispose()
			{
			}
		}

		private sealed class FakeRegistry : IRegistry
		{
			public IRegistryKey LocalMachine { get; set; } = new FakeKey();

			public IRegistryKey CurrentUser { get; set; } = new FakeKey();
		}

		private const string Settings =
			"<AlteryxSettings><ToolBox><GroupsV5><Group MergeId='In/Out' Order='0' /></GroupsV5><NodesV5 /></ToolBox></AlteryxSettings>";

		[Fact]
		public void AnInstallationIsFoundAndAToolGroupAddedAndRemoved()
		{
			string root = SetupTestSupport.NewDirectory();
			string alteryx = Path.Combine(root, "Alteryx");
			string settingsFile = Path.Combine(alteryx, "bin", "RuntimeData", "DefaultSettings.xml");
			Directory.CreateDirectory(Path.GetDirectoryName(settingsFile));
			File.WriteAllText(settingsFile, Settings);
			// The legacy key points at a folder without settings and is passed over.
			var registry = new FakeRegistry
			{
				LocalMachine = new FakeKey().Add(@"SOFTWARE\Wow6432Node\SRC\Alteryx", "InstallDir64", Path.Combine(root, "Old", "bin")),
				CurrentUser = new FakeKey().Add(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Alteryx 2024", "InstallLocation", Path.Combine(alteryx, "bin"))
			};

			string found = new AlteryxInstallationFinder(registry, new FileSystem(), null).Find();
			Assert.Equal(Path.Combine(alteryx, "bin"), found);

			var instance = AlteryxInstance.Create(found, null);
			instance.CreateToolGroup("Wellano");
			instance.CreateToolNode("Wellano", "WellanoInput", "Reads data", new[] { "wellano", "input" }, "Wellano input");
			instance.SaveDefaultSettings();
			var saved = new XmlDocument();
			saved.Load(settingsFile);
			// The existing In/Out group has Order 0, and the added group is expected to follow it
			// with 1.
			Assert.Equal("1", saved.SelectSingleNode("//GroupsV5/Group[@MergeId='Wellano']/@Order")?.Value);
			Assert.Equal("wellano|input", saved.SelectSingleNode("//NodesV5/Node[Group='Wellano']/Metatag")?.InnerText);
			// Saving leaves the file read-only, so the flag must be cleared before the folder can
			// be deleted.
			Assert.True(new FileInfo(settingsFile).IsReadOnly);

			instance = AlteryxInstance.Create(found, null);
			instance.RemoveAllTools("Wellano");
			instance.RemoveToolGroup("Wellano");
			instance.SaveDefaultSettings();
			saved.Load(settingsFile);
			// One query catches both the group, by its MergeId attribute, and any node whose Group
			// child names Wellano.
			Assert.Null(saved.SelectSingleNode("//*[@MergeId='Wellano' or Group='Wellano']"));
			Assert.NotNull(saved.SelectSingleNode("//GroupsV5/Group[@MergeId='In/Out']"));

			new FileInfo(settingsFile).IsReadOnly = false;
			Directory.Delete(root, true);
		}
	}
}
