#region usings

using System;
using MinoTia.Plugins;

#endregion

namespace Example
{
    /// <summary>
    /// Reads the settings file named on the command line and greets through the configured plugins.
    /// </summary>
    public class Program
    {
        static void Main(string[] args)
        {
            PluginManager manager = new PluginManager();
            manager.Initialize(args[0]);

            Console.WriteLine("default: " + manager.Get<IGreeter>().Greet("World"));
            Console.WriteLine("hi: " + manager.Get<IGreeter>("hi").Greet("World"));
            Console.WriteLine("alias short: " + manager.Get<IGreeter>("short").Greet("World"));
            Console.WriteLine("nobody: " + manager.Get<IGreeter>("nobody").Greet("World"));
        }
    }
}
