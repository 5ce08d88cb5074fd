#region usings

using MinoTia.Plugins;

#endregion

namespace Example
{
    /// <summary>
    /// The host's plugin interface. It lives in the host, not in the plugins' assembly.
    /// </summary>
    public interface IGreeter : IPlugin
    {
        string Greet(string name);
    }
}
