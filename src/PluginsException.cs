/*
 * Exception raised by the plugin manager for missing settings, undefined sections or undefined
 * defaults.
 */
using System;

namespace MinoTia.Plugins
{
    public class PluginsException : Exception
    {
        public PluginsException() { }

        public PluginsException(string message) : base(message) { }

        public PluginsException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
