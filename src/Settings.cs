/*
 * Root of the settings XML, a list of Section elements loaded from one file and extended from
 * others. NewSettings builds the first instance, and AddSettings deserializes another file and
 * folds its sections into this one by type, where values already present win over new ones. Both
 * readers are created by CreateReaderSettings, which ignores DTDs and sets no resolver, so
 * external resources are not fetched.
 */
#region usings

using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using MinoTia.Plugins.Util;

#endregion

namespace MinoTia.Plugins
{
    public class Settings
    {
        private NamedList<Section> _sections = new NamedList<Section>();

 
        [XmlElement("Section")]
        public NamedList<Section> Sections
        {
            get { return _sections; }
            set { _sections = value; }
        }

        public static Settings NewSettings(string fileName)
        {
            // Unlike AddSettings, a null or empty name is not an error: it yields settings with no
            // sections.
            if (string.IsNullOrEmpty(fileName))
                return new Settings();

            if (!File.Exists(fileName))
                throw new FileNotFoundException("File [" + fileName + "] not found.");

            XmlSerializer ser = new XmlSerializer(typeof(Settings));
            using (Stream s = File.OpenRead(fileName))
            using (XmlReader reader = XmlReader.Create(s, CreateReaderSettings()))
            {
                return (Settings)ser.Deserialize(reader);
            }
        }

        public void AddSettings(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentException("Settings file path is empty.");

            if (!File.Exists(fileName))
                throw new FileNotFoundException("File [" + fileName + "] not found.");

            XmlSerializer ser = new XmlSerializer(typeof(Settings));
            using (Stream s = File.OpenRead(fileName))
            using (XmlReader reader = XmlReader.Create(s, CreateReaderSettings()))
            {
                Settings tmp = (Settings)ser.Deserialize(reader);
                // Drains tmp from the front, one section per pass, so the loop ends once each
                // section has been appended whole or merged.
                while (tmp.Sections.Count > 0)
                {
                    Section section = tmp.Sections[0];
                    tmp.Sections.Remove(section);

                    // Matched by type through the NamedList string indexer; null means the type is
                    // new. Two sections of the same type in one file end up as one: the first is
                    // appended, the second merged into it.
                    Section originalSection = Sections[section.Index];
                    if (originalSection == null )
                    {
                        Sections.Add(section);
                        continue;
                    }
                    // Attributes already on the section keep their values; only new names are
                    // added.
                    MergeXmlAttributes(originalSection.Attributes, section.Attributes);

                    // A Default is taken only when the existing section has none.
                    if (string.IsNullOrEmpty(originalSection.Default))
                        originalSection.Default = section.Default;

                        // Items are matched by plugin name: new ones are appended, existing ones
                        // only gain attributes they lack.
                        foreach (SectionItem item in section.Items)
                        {
                            if (originalSection.Items[item.Index] == null)
                            {
                                originalSection.Items.Add(item);
                                continue;
                            }
                            MergeXmlAttributes(originalSection.Items[item.Index].Attributes, item.Attributes);

                        }
                    // Aliases new to the section are appended; an existing alias keeps its plugin.
                    foreach (Mapping mapping in section.MappingItems)
                    {
                        if (originalSection.MappingItems[mapping.Index] == null)
                            originalSection.MappingItems.Add(mapping);
                    }
                    // Path entries are appended in file order, skipping exact duplicates: existing
                    // [a, b] plus [b, c] gives [a, b, c].
                    foreach (string path in section.Path)
                    {
                        if (originalSection.Path.Contains(path))
                            continue;
                        originalSection.Path.Add(path);
                    }
                  
                }
            }
        }

        private static XmlReaderSettings CreateReaderSettings()
        {
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.DtdProcessing = DtdProcessing.Ignore;
            readerSettings.XmlResolver = null;
            return readerSettings;
        }

        /// <summary>
        /// Appends each attribute of secondaryList whose Name is not yet in mainList, comparing
        /// names only, so main values win and duplicates are just traced. Since mainList grows as
        /// it goes, a name repeated inside secondaryList is added once. Example: main {x=1},
        /// secondary {x=2, y=3} gives {x=1, y=3}.
        /// </summary>
        private void MergeXmlAttributes(List<XmlAttribute> mainList, List<XmlAttribute> secondaryList)
        {

            foreach (XmlAttribute att in secondaryList)
            {
                bool contained = false;
                foreach (XmlAttribute att2 in mainList)
                {
                    if (att2.Name == att.Name)
                    {
                        contained = true;
                        break;
                    }
                }

                if (contained)
                {
                    System.Diagnostics.Trace.WriteLine("AddSettings : Attribute [" + att.Name + "] already contained.");
                    continue;
                }
                mainList.Add(att);
            }

        }

    }
}
