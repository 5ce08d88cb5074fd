/*
 * Each test writes settings XML into its own temp folder, hands it to PluginManager as the host
 * does, and asserts what the manager read and which plugin instances it resolves. NewManager's
 * file is the usual starting point: one IGreeter section with Default "hello", an Owner attribute,
 * a hello item with Greeting "Howdy" and Times "3", the alias "short" for "hi", and Plugins.dll as
 * its path. Tests that check Get or Has on a shared manager call GetPlugins first, so the plugin
 * assembly is parsed before the lookups.
 */
#region usings

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Example;
using Example.Plugins;
using MinoTia.Plugins;
using Xunit;

#endregion

namespace MinoTia.Plugins.Tests
{
    /// <summary>
    /// Runs the example's plugins through PluginManager as a host does, on settings files written
    /// to a temp folder.
    /// </summary>
    public class PluginManagerTests : IDisposable
    {
        /// <summary>
        /// An interface that no settings file names.
        /// </summary>
        public interface INotConfigured : IPlugin
        {
        }

        /// <summary>
        /// Plugins.dll is expected in the test output folder; every path written here, and the copy
        /// made by the folder case, comes from this location.
        /// </summary>
        private static readonly string PluginsDll = Path.Combine(AppContext.BaseDirectory, "Plugins.dll");

        /// <summary>
        /// The "N" format gives a GUID of 32 hex digits without dashes. xUnit builds a new instance
        /// for each test, so each test gets its own folder.
        /// </summary>
        private string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public PluginManagerTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The recursive delete also removes the plugins subfolder that the folder case
            // creates.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A Section for IGreeter with these attributes and items, the alias "short" and a Path to this
        /// pluginPath.
        /// </summary>
        private static string GreeterSection(string attributes, string items, string pluginPath)
        {
            // attributes is pasted raw into the opening tag, so "" leaves only a space. Every
            // section built here carries the alias "short" -> "hi", which is why a later merge
            // that adds "hey" is expected to hold two mappings.
            return "<Section type=\"Example.IGreeter\" " + attributes + ">" + items
                + "<Mapping Name=\"short\" Plugin=\"hi\"/><Path><PathItem>" + pluginPath + "</PathItem></Path></Section>";
        }

        private string Write(string fileName, string sections)
        {
            string path = Path.Combine(_folder, fileName);
            // Reusing a fileName overwrites the earlier file, so each test can write
            // "settings.xml" in its own folder.
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Settings>" + sections + "</Settings>");
            return path;
        }

        private PluginManager NewManager()
        {
            PluginManager manager = new PluginManager();
            // Greeting and Times are expected to reach the plugin's properties, so hello greets
            // with "Howdy" and three marks instead of its built-in "Hello" and one mark.
            manager.Initialize(Write("settings.xml", GreeterSection("Default=\"hello\" Owner=\"tests\"",
                "<Item PluginName=\"hello\" Greeting=\"Howdy\" Times=\"3\"/>", PluginsDll)));
            return manager;
        }

        [Fact]
        public void Initialize_ReadsSectionsItemsMappingsPathsAndAttributes()
        {
            Section section = NewManager().Settings.Sections["Example.IGreeter"];

            Assert.Equal("hello", section.Default);
            // Default is not expected among the section's attributes, so Owner sits at index 0.
            Assert.Equal("tests", section.Attributes[0].Value);
            Assert.Equal("Howdy", section.Items["hello"].Attributes[0].Value);
            Assert.Equal("hi", section.MappingItems["short"].Plugin);
            Assert.Equal(new List<string> { PluginsDll }, section.Path);
        }

        [Fact]
        public void Initialize_EmptyNameGivesEmptySettings_MissingFileThrows()
        {
            PluginManager manager = new PluginManager();
            manager.Initialize("");
            // An empty file name is accepted and yields no sections rather than an error.
            Assert.Empty(manager.Settings.Sections);

            Assert.Throws<FileNotFoundException>(delegate { manager.Initialize(Path.Combine(_folder, "none.xml")); });
        }

        [Fact]
        public void AddSettings_AddsSectionsItemsAndAliases_KeepsExistingValues_DoesNotDoublePaths()
        {
            PluginManager manager = NewManager();
            // The merge is expected to keep values already set and to add only new ones. Greeting
            // stays "Howdy" and Owner stays "tests", while Extra is added to the item and, as "2",
            // at index 1 of the section. The repeated Plugins.dll path is stored once.
            manager.AddSettings(Write("more.xml",
                GreeterSection("Owner=\"more\" Extra=\"2\"",
                    "<Item PluginName=\"hello\" Greeting=\"Yo\" Extra=\"1\"/><Item PluginName=\"hi\"/><Mapping Name=\"hey\" Plugin=\"hi\"/>", PluginsDll)
                + "<Section type=\"Other.IThing\"><Item PluginName=\"thing\"/></Section>"));

            Section section = manager.Settings.Sections["Example.IGreeter"];
            Assert.Equal("Howdy", manager.GetAttributeValue<IGreeter>("hello", "Greeting"));
            Assert.Equal("1", manager.GetAttributeValue<IGreeter>("hello", "Extra"));
            Assert.Equal("tests", section.Attributes[0].Value);
            Assert.Equal("2", section.Attributes[1].Value);
            Assert.NotNull(section.Items["hi"]);
            Assert.Equal(2, section.MappingItems.Count);
            Assert.Equal("hi", section.MappingItems["hey"].Plugin);
            Assert.Single(section.Path);
            Assert.NotNull(manager.Settings.Sections["Other.IThing"].Items["thing"]);

            // Unlike Initialize, AddSettings rejects an empty name.
            Assert.Throws<ArgumentException>(delegate { manager.AddSettings(""); });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void GetPlugins_FindsPluginsInDllOrFolder_SkipsIgnoredClasses(bool folder)
        {
            string pluginPath = PluginsDll;
            // In the folder case the Path names a directory that holds a copy of the dll, not the
            // dll itself.
            if (folder)
            {
                pluginPath = Path.Combine(_folder, "plugins");
                Directory.CreateDirectory(pluginPath);
                File.Copy(PluginsDll, Path.Combine(pluginPath, "Plugins.dll"));
            }
            PluginManager manager = new PluginManager();
            manager.Initialize(Write("settings.xml", GreeterSection("", "", pluginPath)));

            List<string> names = new List<string>();
            foreach (SectionItem item in manager.GetPlugins<IGreeter>())
                names.Add(item.PluginName);
            // Ordinal sort puts "Unknown" first because 'U' (0x55) is below 'h' (0x68).
            // GreeterBase is absent since it is marked PluginIgnore.
            names.Sort(StringComparer.Ordinal);

            Assert.Equal(new List<string> { "Unknown", "hello", "hi" }, names);
            Assert.Equal("hi", manager.GetPluginData<IGreeter>("hi").PluginName);
        }

        [Fact]
        public void Get_ByName_SharedOnceParsed_FollowsAlias_FallsBackToUnknown()
        {
            PluginManager manager = NewManager();
            manager.GetPlugins<IGreeter>();

            IGreeter hi = manager.Get<IGreeter>("hi");
            Assert.IsType<HiGreeter>(hi);
            // Get is expected to hand back one shared instance per plugin.
            Assert.Same(hi, manager.Get<IGreeter>("hi"));
            // The alias resolves to the same shared instance as the plugin it names.
            Assert.Same(hi, manager.Get<IGreeter>("short"));
            // An unresolved name falls back to the plugin named "Unknown".
            Assert.IsType<UnknownGreeter>(manager.Get<IGreeter>("nobody"));
        }

        [Fact]
        public void New_GivesFreshInstance_UnconfiguredNameThrowsWithName()
        {
            PluginManager manager = NewManager();

            IGreeter fresh = manager.New<IGreeter>("hi");
            Assert.IsType<HiGreeter>(fresh);
            Assert.NotSame(manager.Get<IGreeter>("hi"), fresh);

            // New has no fallback; the exception carries the requested name.
            MissingPluginException e = Assert.Throws<MissingPluginException>(delegate { manager.New<IGreeter>("nobody"); });
            Assert.Equal("nobody", e.PluginName);
        }

        [Fact]
        public void ItemAttributes_SetPropertiesOfNewAndSharedInstances()
        {
            PluginManager manager = NewManager();

            // Times "3" becomes new string('!', 3), giving "Howdy, Ann!!!".
            Assert.Equal("Howdy, Ann!!!", manager.New<IGreeter>("hello").Greet("Ann"));
            Assert.Equal("Howdy, Ann!!!", manager.Get<IGreeter>("hello").Greet("Ann"));
        }

        [Fact]
        public void Default_GetNewAndAttributes_SectionWithoutDefaultThrowsUntilOneIsAdded()
        {
            PluginManager manager = NewManager();
            manager.GetPlugins<IGreeter>();

            Assert.Same(manager.Get<IGreeter>("hello"), manager.Get<IGreeter>());
            Assert.IsType<HelloGreeter>(manager.New<IGreeter>());
            Assert.NotSame(manager.Get<IGreeter>(), manager.New<IGreeter>());
            Assert.Equal("Howdy", manager.GetDefaultAttributes<IGreeter>()[0].Value);

            // Initialize replaces the earlier settings, so this section has no Default and the
            // parameterless Get throws.
            manager.Initialize(Write("nodefault.xml", GreeterSection("", "", PluginsDll)));
            Assert.Throws<PluginsException>(delegate { manager.Get<IGreeter>(); });

            // Merging a section that sets Default fills it in, since the existing section had
            // none.
            manager.AddSettings(Write("default.xml", GreeterSection("Default=\"hi\"", "", PluginsDll)));
            Assert.IsType<HiGreeter>(manager.Get<IGreeter>());
        }

        [Fact]
        public void Has_OnceParsed_TrueForPluginAndAlias_FalseForUnknownAndIgnored()
        {
            PluginManager manager = NewManager();
            manager.GetPlugins<IGreeter>();

            Assert.True(manager.Has<IGreeter>("hi"));
            Assert.True(manager.Has<IGreeter>("short"));
            Assert.False(manager.Has<IGreeter>("nobody"));
            // Ignored classes are not found under their type name, here "GreeterBase".
            Assert.False(manager.Has<IGreeter>(typeof(GreeterBase).Name));
        }

        [Fact]
        public void Attributes_OfPluginExactNameOrNull_AndOfSection()
        {
            PluginManager manager = NewManager();

            Assert.Equal(2, manager.GetAttributes<IGreeter>("hello").Count);
            Assert.Equal("3", manager.GetAttributeValue<IGreeter>("hello", "Times"));
            // Attribute names are matched case-sensitively, so "times" finds nothing.
            Assert.Null(manager.GetAttributeValue<IGreeter>("hello", "times"));
            List<XmlAttribute> sectionAttributes = manager.GetAttributes<IGreeter>();
            Assert.Equal("Owner", sectionAttributes[0].Name);
        }

        [Fact]
        public void NotInitialized_OrInterfaceWithoutSection_Throws()
        {
            // A manager that was never initialized throws a PluginsException.
            Assert.Throws<PluginsException>(delegate { new PluginManager().Get<IGreeter>("hello"); });
            // An interface that has no section in the settings throws the same exception type.
            Assert.Throws<PluginsException>(delegate { NewManager().Get<INotConfigured>("x"); });
        }
    }
}
