/*
 * Turns a possibly relative path into a full one through FileInfo, then hands it to AssemblyUtil
 * to load.
 */
using MinoTia.Utilities;
using System.IO;
using System.Reflection;

namespace MinoTia.Plugins
{
    public class PluginsUtil
    {
        public static Assembly LoadAssemblyFrom(string path)
        {
            FileInfo fi = new FileInfo(path);
            return AssemblyUtil.LoadAssembly(fi.FullName);
        }
    }
}
