namespace Example.Plugins
{
    /// <summary>
    /// The default greeter.
    /// </summary>
    public class HelloGreeter : GreeterBase
    {
        public HelloGreeter() : base("Hello")
        {
        }

        public override string PluginName
        {
            get { return "hello"; }
        }
    }

    public class HiGreeter : GreeterBase
    {
        public HiGreeter() : base("Hi")
        {
        }

        public override string PluginName
        {
            get { return "hi"; }
        }
    }

    /// <summary>
    /// What Get falls back to for a name that resolves to no plugin.
    /// </summary>
    public class UnknownGreeter : GreeterBase
    {
        public UnknownGreeter() : base("Greetings")
        {
        }

        public override string PluginName
        {
            get { return "Unknown"; }
        }
    }
}
