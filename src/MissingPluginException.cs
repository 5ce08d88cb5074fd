/*
 * Exception derived from PluginsException that carries an optional plugin name, which can also be
 * set after construction.
 */
#region usings


#endregion

namespace MinoTia.Plugins
{
    public class MissingPluginException : PluginsException
    {
        private string _pluginName = null;

        public MissingPluginException()
        {
        }

        /// <summary>
        /// Uses the parameterless base constructor, so only the name is recorded.
        /// </summary>
        public MissingPluginException(string pluginName)
        {
            _pluginName = pluginName;
        }

        public MissingPluginException(string pluginName,string message) : base(message)
        {
            _pluginName = pluginName;
        }

        public string PluginName
        {
            get { return _pluginName; }
            set { _pluginName = value; }
        }
    }
}
