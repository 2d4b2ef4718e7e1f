/*
 * Lets XmlSerializer carry a dictionary by writing each pair as an item element that wraps a key
 * element and a value element, each holding the serialized key or value. XmlSerializer writes the
 * outer element itself, so WriteXml writes only the items, while ReadXml must consume the outer
 * element's start and end tags.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Obrefen.Installer.Platform.Parameters.SerializableTypes
{
    /// <summary>
    /// A Dictionary that XmlSerializer can write and read, as &lt;item&gt;&lt;key/&gt;&lt;value/&gt;&lt;/item&gt;
    /// elements.
    /// </summary>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public SerializableDictionary()
        {
        }

        public SerializableDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
        {
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            XmlSerializer keys = new XmlSerializer(typeof(TKey)), values = new XmlSerializer(typeof(TValue));
            // A self-closing outer element has no end tag, so once the reader steps past it there
            // is nothing left to read and the method returns.
            bool isEmpty = reader.IsEmptyElement;
            reader.Read();
            if (isEmpty)
                return;
            // Each loop pass reads one item; the outer element's end tag is not an element node,
            // so reaching it ends the loop.
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                TKey key = (TKey)keys.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                // Assigning through the indexer rather than Add means a duplicate key keeps its
                // last value instead of throwing.
                this[key] = (TValue)values.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer keys = new XmlSerializer(typeof(TKey)), values = new XmlSerializer(typeof(TValue));
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keys.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                values.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// A name-to-value bag of install parameters; written as XML, its values must be types that
    /// XmlSerializer knows, such as strings.
    /// </summary>
    public class XmlParametersDictionary : SerializableDictionary<string, object>
    {
    }
}
