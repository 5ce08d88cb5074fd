/*
 * Marker attribute for classes only, not inherited and allowed once per class.
 */
#region usings

using System;

#endregion

namespace MinoTia.Plugins
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class PluginIgnoreAttribute : Attribute
    {
    }
}
