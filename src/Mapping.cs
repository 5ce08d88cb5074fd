/*
 * Holds a name and a plugin name, read from the XML attributes Name and Plugin, and exposes the
 * name again as Index.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

using MinoTia.Plugins.Util;

namespace MinoTia.Plugins
{
    public class Mapping : INamedItem
    {
        private string _name;
        private string _plugin;

        [XmlAttribute("Name")]
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlAttribute("Plugin")]
        public String Plugin
        {
            get { return _plugin; }
            set { _plugin = value; }
        }

        public String Index
        {
            get { return _name; }
        }

        /// <summary>
        /// Joins name and plugin with a hyphen, so "a" and "b" give "a-b".
        /// </summary>
        public override string ToString()
        {
            return _name + "-" + _plugin;
        }
    }
}
