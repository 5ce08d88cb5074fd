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
        private int _times = 1;

        protected GreeterBase(string greeting)
        {
            _greeting = greeting;
        }

        public abstract string PluginName { get; }

        /// <summary>
        /// Set from the Item's Greeting attribute.
        /// </summary>
        public string Greeting
        {
            get { return _greeting; }
            set { _greeting = value; }
        }

        /// <summary>
        /// How many exclamation marks end the greeting; set from the Item's Times attribute.
        /// </summary>
        public int Times
        {
            get { return _times; }
            set { _times = value; }
        }

        public string Greet(string name)
        {
            return _greeting + ", " + name + new string('!', _times);
        }
    }
}
