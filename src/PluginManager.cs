/*
 * Loads plugin types from assemblies listed in per-interface Settings sections and returns either
 * shared cached instances or freshly created ones. Initialize must run first, because every public
 * lookup goes through GetSection, which throws while no settings are loaded. The first use of an
 * interface scans its paths, keyed by the interface's full type name. Each matching type is
 * instantiated once, configured from its section item's attributes, and recorded by plugin name.
 * Get resolves a name directly, then through the section's mapping items, and finally falls back
 * to a plugin named "Unknown".
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Xml;
using System.Globalization;

using MinoTia.Plugins.Util;

namespace MinoTia.Plugins
{
    public class PluginManager : IPluginManager
    {
        /// <summary>
        /// Interface full name, then plugin name, to the concrete type; a key here means the
        /// interface has been scanned.
        /// </summary>
        private Dictionary<string, Dictionary<string, Type>> _plugins = new Dictionary<string, Dictionary<string, Type>>();
        /// <summary>
        /// One instance per plugin type, created during scanning; these are the shared objects Get
        /// returns.
        /// </summary>
        private Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        /// <summary>
        /// Null until Initialize runs.
        /// </summary>
        private Settings _settings;

        /// <summary>
        /// Clearing both caches makes every interface be scanned again after new settings are
        /// loaded.
        /// </summary>
        public void Initialize(string fileName)
        {
            _settings = Settings.NewSettings(fileName);
            _plugins.Clear();
            _instances.Clear();
        }

        public void AddSettings(string filePath)
        {
            Settings.AddSettings(filePath);       
        }

        public Settings Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// Before the interface is scanned this answers true without loading anything. Afterwards a
        /// name counts if it is loaded, or if a mapping sends it to a loaded name: with mapping x
        /// to Y and Y loaded, Has("x") is true.
        /// </summary>
        public bool Has<T>(string name) where T : IPlugin
        {
            Section section = GetSection<T>();

            if (_plugins.ContainsKey(section.Type))
            {
                if (!Exists(section.Type, name))
                {
                    if (section.MappingItems[name] == null)
                        return false;
                    else
                        name = section.MappingItems[name].Plugin;

                    if (!Exists(section.Type, name))
                        return false;
                }

                return true;
            }
            else
                return true;
        }

        /// <summary>
        /// Before the interface is scanned this returns a fresh, uncached New instance, and that
        /// call triggers the scan. Afterwards it resolves the name like Has. An unresolved name
        /// yields New("Unknown"), which throws MissingPluginException when no "Unknown" item is
        /// configured.
        /// </summary>
        public T Get<T>(string name) where T : IPlugin
        {
            bool unknown = false;
            Section section = GetSection<T>();

            if (_plugins.ContainsKey(section.Type))
            {
                if (!Exists(section.Type, name))
                {
                    if (section.MappingItems[name] == null)
                        unknown = true;
                    else
                    {
                        name = section.MappingItems[name].Plugin;
                        
                        if (!Exists(section.Type, name))
                            unknown = true;
                    }
                }

                if (!unknown)
                    return (T)_instances[_plugins[section.Type][name]];
                else
                    return New<T>("Unknown");
            }
            else
                return New<T>(name);
        }

        /// <summary>
        /// Each call builds a separate instance with its item's properties applied. The item lookup
        /// runs first, so an unconfigured name throws MissingPluginException before the type lookup
        /// is reached.
        /// </summary>
        public T New<T>(string name) where T : IPlugin
        {
            Section section = GetSection<T>();

            if (!section.Parsed)
                ParseSection<T>();

            SectionItem sectionItem = GetSectionItem<T>(name);

            Type plugin = GetPlugin<T>(name);

            T instance = (T)Activator.CreateInstance(plugin);

            ApplyProperties(instance, sectionItem);

            return instance;
        }

        /// <summary>
        /// Uses the section's Default name and throws PluginsException when none is set.
        /// </summary>
        public T Get<T>() where T : IPlugin
        {
            Section section = GetSection<T>();

            GuardDefaultNotEmpty(section);

            return Get<T>(section.Default);
        }

        public T New<T>() where T : IPlugin
        {
            Section section = GetSection<T>();

            GuardDefaultNotEmpty(section);

            return New<T>(section.Default);
        }

        /// <summary>
        /// Reads the configured item without scanning, so names that are not in the settings throw
        /// MissingPluginException.
        /// </summary>
        public List<XmlAttribute> GetAttributes<T>(string name) where T : IPlugin
        {
            SectionItem sectionItem = GetSectionItem<T>(name);

            return sectionItem.Attributes;
        }

        public List<XmlAttribute> GetDefaultAttributes<T>() where T : IPlugin
        {
            Section section = GetSection<T>();

            GuardDefaultNotEmpty(section);

            return GetAttributes<T>(section.Default);
        }

        /// <summary>
        /// Returns attributes of the section itself, not of any plugin item.
        /// </summary>
        public List<XmlAttribute> GetAttributes<T>() where T : IPlugin
        {
            Section section = GetSection<T>();

            return section.Attributes;
        }

        /// <summary>
        /// Scanning first adds items for discovered plugins that had no configuration, so the
        /// returned list includes them.
        /// </summary>
        public NamedList<SectionItem> GetPlugins<T>() where T : IPlugin
        {
            Section section = GetSection<T>();

            if (!_plugins.ContainsKey(typeof(T).FullName))
                ParseSection<T>();

            return section.Items;
        }

        /// <summary>
        /// Neither scans nor checks the name, so a missing item comes back as the list indexer's
        /// result.
        /// </summary>
        public SectionItem GetPluginData<T>(string pluginName) where T : IPlugin
        {
            return GetSection<T>().Items[pluginName];
        }

        /// <summary>
        /// Compares names exactly and case-sensitively, returns the first match, and returns null
        /// when nothing matches.
        /// </summary>
        public string GetAttributeValue<T>(string pluginName, string attributeName) where T : IPlugin
        {
            foreach (XmlAttribute attribute in GetAttributes<T>(pluginName))
            {
                if (attribute.Name == attributeName)
                    return attribute.Value;
            }

            return null;
        }

        /// <summary>
        /// Callers must first ensure _plugins holds interfaceName, or the indexer throws.
        /// </summary>
        private bool Exists(string interfaceName, string pluginName)
        {
            // A name counts only when it maps to a type and that type also has a cached instance.
            if (_plugins[interfaceName].ContainsKey(pluginName) && _instances.ContainsKey(_plugins[interfaceName][pluginName]))
                return true;
            else
                return false;
        }

        private void GuardDefaultNotEmpty(Section section)
        {
            if (section == null)
                throw new PluginsException("[PluginManager] The section is empty.");

            if (String.IsNullOrEmpty(section.Default))
                throw new PluginsException("[PluginManager] No default plugin defined for interface [" + section.Type + "]");        
        }


        /// <summary>
        /// Decides whether to scan by the _plugins key rather than the section's Parsed flag.
        /// </summary>
        private Type GetPlugin<T>(string name) where T : IPlugin
        {
            string interfaceName = typeof(T).FullName;

            if (!_plugins.ContainsKey(interfaceName))
                ParseSection<T>();

            return _plugins[interfaceName][name];
        }

        /// <summary>
        /// Scans every path of the interface's section and registers each loadable implementation
        /// under its PluginName.
        /// </summary>
        private void ParseSection<T>() where T : IPlugin
        {
            string interfaceName = typeof(T).FullName;

            Dictionary<string, Type> pluginWithName = new Dictionary<string, Type>();

            // The empty map is registered before scanning, so the interface counts as scanned even
            // if every path fails.
            _plugins.Add(interfaceName, pluginWithName);

            foreach (string fileOrDirectory in this.Settings.Sections[interfaceName].Path)
            {
                try
                {
                    string[] assemblies;

                    // An entry ending in "dll" is loaded as one assembly. Any other entry is
                    // treated as a directory, and only its top-level *.dll files are read.
                    if (fileOrDirectory.EndsWith("dll"))
                        assemblies = new string[] {fileOrDirectory};
                    else
                        assemblies = Directory.GetFiles(fileOrDirectory, @"*.dll");

                    foreach (string path in assemblies)
                    {
                        // A failure in one assembly is traced and skipped, so the remaining
                        // assemblies and paths are still read.
                        try
                        {
                            Assembly assembly = PluginsUtil.LoadAssemblyFrom(path);

                            foreach (Type t in assembly.GetTypes())
                            {
                                if (typeof(T).IsAssignableFrom(t) && !IsIgnorable(t))
                                {
                                    // The type is instantiated here so its PluginName can be read;
                                    // this same object becomes the cached instance.
                                    IPlugin instance = (IPlugin)Activator.CreateInstance(t);
                                    // Plugins without configuration get an empty item, so later
                                    // item lookups by that name succeed.
                                    if (this.Settings.Sections[interfaceName].Items[instance.PluginName] == null)
                                        CreateSectionItem(interfaceName, instance);

                                    ApplyProperties(instance, this.Settings.Sections[interfaceName].Items[instance.PluginName]);

                                    _instances.Add(t, instance);
                                    // A second type reporting an existing PluginName makes Add
                                    // throw; the catch below traces it and skips the rest of that
                                    // assembly.
                                    pluginWithName.Add(instance.PluginName, t);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Trace.WriteLine("Error while parsing assembly [" + path + "] : " + e.Message);
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Error while parsing directory [" + fileOrDirectory + "] : " + e.Message);
                }
            }

            // Set after the loop, so a section with no paths is marked parsed as well.
            Settings.Sections[interfaceName].Parsed = true;
        }

        private bool IsIgnorable(Type t)
        {
            // Inherit is false, so only an attribute placed on the type itself excludes it.
            object[] attributes = t.GetCustomAttributes(typeof(PluginIgnoreAttribute), false);
            
            if (attributes != null && attributes.Length > 0)
                return true;

            return false;
        }

        /// <summary>
        /// The new item carries only the plugin name.
        /// </summary>
        private void CreateSectionItem(string interfaceName, IPlugin instance)
        {
            SectionItem settingsItem = new SectionItem();

            settingsItem.PluginName = instance.PluginName;

            this.Settings.Sections[interfaceName].Items.Add(settingsItem);
        }

        /// <summary>
        /// Sections are looked up by the full name of T, and a missing section throws
        /// PluginsException.
        /// </summary>
        private Section GetSection<T>()
        {
            if (this.Settings == null)
                throw new PluginsException("Must initialize the plugin settings first.");

            if (this.Settings.Sections[typeof(T).FullName] == null)
                throw new PluginsException("The type is not defined in the plugin settings.");

            return this.Settings.Sections[typeof(T).FullName];
        }

        private SectionItem GetSectionItem<T>(string name)
        {
            Section section = GetSection<T>();

            if (section.Items[name] == null)
                throw new MissingPluginException(name);

            return section.Items[name];
        }

        /// <summary>
        /// Sets each public writable property that an attribute of the item names to the attribute's
        /// text, converted to the property's type. Other attributes are left alone.
        /// </summary>
        private void ApplyProperties(object plugin, SectionItem item)
        {
            foreach (XmlAttribute attribute in item.Attributes)
            {
                // The attribute name must match the property name exactly.
                PropertyInfo property = plugin.GetType().GetProperty(attribute.Name, BindingFlags.Public | BindingFlags.Instance);

                if (property == null || property.GetSetMethod() == null)
                    continue;

                object value;
                // Enum text is parsed by member name, and unknown text throws.
                if (property.PropertyType.IsEnum)
                    value = Enum.Parse(property.PropertyType, attribute.Value);
                else
                    value = Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture);

                property.SetValue(plugin, value, null);
            }
        }
    }
}
