/*
 * Contract for plugin types, which expose just a read-only name.
 */
#region usings


#endregion

namespace MinoTia.Plugins
{
    public interface IPlugin
    {
        string PluginName { get;}
    }
}
