/*
 * Declares a plugin manager built on settings files: initializing from one file and adding more,
 * getting or creating IPlugin types either by name or without one, checking whether a name exists,
 * and reading the Settings object, its SectionItem entries and their XML attributes.
 */
#region usings

using System.Collections.Generic;
using MinoTia.Plugins.Util;
using System.Xml;

#endregion

namespace MinoTia.Plugins
{
    public interface IPluginManager
    {
        void Initialize(string filePath);
        void AddSettings(string filePath);
        T Get<T>(string name) where T : IPlugin;
        T Get<T>() where T: IPlugin;
        T New<T>(string name) where T : IPlugin;
        T New<T>() where T : IPlugin;
        List<XmlAttribute> GetAttributes<T>(string name) where T : IPlugin;
        List<XmlAttribute> GetDefaultAttributes<T>() where T : IPlugin;
        List<XmlAttribute> GetAttributes<T>() where T : IPlugin;
        Settings Settings { get;}
        NamedList<SectionItem> GetPlugins<T>() where T : IPlugin;
        SectionItem GetPluginData<T>(string pluginName) where T : IPlugin;
        string GetAttributeValue<T>(string pluginName, string attributeName) where T : IPlugin;
        bool Has<T>(string name) where T : IPlugin;
    }
}
