/*
 * XML-serializable section of the settings file, keyed by its type attribute through Index, which
 * NamedList lookups and the merging in Settings.AddSettings rely on. It holds Item and Mapping
 * child elements, a Path list, an optional Default, and every other attribute of the element.
 */
#region usings

using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;
using MinoTia.Plugins.Util;

#endregion

namespace MinoTia.Plugins
{
    public class Section : INamedItem
    {
        /// <summary>
        /// Marked XmlIgnore, so it is never read from or written to the file and starts false after
        /// deserialization.
        /// </summary>
        private bool _parsed = false;
        private string _type;
        private string _default;
        private NamedList<SectionItem> _items = new NamedList<SectionItem>();
        private NamedList<Mapping> _mappingItems = new NamedList<Mapping>();
        private List<string> _path = new List<string>();
        private List<XmlAttribute> _attributes = new List<XmlAttribute>();

        [XmlIgnore]
        public bool Parsed
        {
            get { return _parsed; }
            set { _parsed = value; }
        }

        public string Index
        {
            get { return _type; }
        }

        [XmlAttribute("type")]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        [XmlAttribute("Default")]
        public string Default
        {
            get { return _default; }
            set { _default = value; }
        }

        /// <summary>
        /// Item elements sit directly under Section with no wrapper element.
        /// </summary>
        [XmlElement("Item")]
        public NamedList<SectionItem> Items
        {
            get { return _items; }
            set { _items = value; }
        }

        [XmlElement("Mapping")]
        public NamedList<Mapping> MappingItems
        {
            get { return _mappingItems; }
            set { _mappingItems = value; }
        }

        /// <summary>
        /// Serialized as one Path element wrapping PathItem children, unlike Items and
        /// MappingItems.
        /// </summary>
        [XmlArray(ElementName = "Path"), XmlArrayItem(ElementName = "PathItem")]
        public List<string> Path
        {
            get { return _path; }
            set { _path = value; }
        }

        /// <summary>
        /// Collects any attribute other than type and Default.
        /// </summary>
        [XmlAnyAttribute]
        public List<XmlAttribute> Attributes
        {
            get { return _attributes; }
            set { _attributes = value; }
        }

        public override string ToString()
        {
            return _type;
        }
    }
}
