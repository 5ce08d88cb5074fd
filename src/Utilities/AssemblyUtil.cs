#region usings

using System.Reflection;

#endregion

namespace MinoTia.Utilities
{
    /// <summary>
    /// Loads plugin assemblies for PluginsUtil.
    /// </summary>
    public class AssemblyUtil
    {
        /// <summary>
        /// Loads the assembly at this full path, so that its types implement the interfaces the host
        /// has already loaded.
        /// </summary>
        public static Assembly LoadAssembly(string path)
        {
            return Assembly.LoadFrom(path);
        }
    }
}
