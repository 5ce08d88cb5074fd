#region usings

using MinoTia.Plugins;

#endregion

namespace Example.Plugins
{
    /// <summary>
    /// Shared code of the greeters. Ignored, since an abstract class can't be created.
    /// </summary>
    [PluginIgnore]
    public abstract class GreeterBase : IGreeter
    {
        private string _greeting;

        protected GreeterBase(string greeting)
        {
            _greeting = greeting;
        }

        public abstract string PluginName { get; }

        public string Greet(string name)
        {
            return _greeting + ", " + name + "!";
        }
    }
}
