/*
 * XML-serializable Item element of a section, keyed by its PluginName attribute; every other
 * attribute on the element lands in Attributes.
 */
#region usings

using System;
using System.Xml.Serialization;
using System.Xml;
using System.Collections.Generic;
using MinoTia.Plugins.Util;

#endregion

namespace MinoTia.Plugins
{
    public class SectionItem : INamedItem
    {
        private string _pluginName;
        private List<XmlAttribute> _attributes = new List<XmlAttribute>();

        [XmlAttribute("PluginName")]
        public string PluginName
        {
            get { return _pluginName; }
            set { _pluginName = value; }
        }

        [XmlAnyAttribute]
        public List<XmlAttribute> Attributes
        {
            get { return _attributes; }
            set { _attributes = value; }
        }

        /// <summary>
        /// Index returns the plugin name, so NamedList lookups and Settings merging find items by
        /// it.
        /// </summary>
        public string Index
        {
            get { return _pluginName; }
        }


        public override string ToString()
        {
            return _pluginName;
        }
    }
}
