// Replaces the SerializableDictionary community script (not available here): a Dictionary that
// XmlSerializer can write and read, as GameSerializer and XMLSerializer_Backup do with the saves
// and the XML data files. Layout, with each key and value written by XmlSerializer for its own
// type (element named after the type: string, int, boolean, float, an enum's or a class's name):
//   <dictionary><item><key><string>k</string></key><value><int>1</int></value></item>...</dictionary>
// (<dictionary> is the root when the dictionary is the whole file; as a field it is the field's
// element).
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

[XmlRoot("dictionary")]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
{
	public XmlSchema GetSchema()
	{
		return null;
	}

	public void ReadXml(XmlReader reader)
	{
		XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
		XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

		bool wasEmpty = reader.IsEmptyElement;
		reader.Read();
		if (wasEmpty)
		{
			return;
		}
		reader.MoveToContent();
		while (reader.NodeType != XmlNodeType.EndElement)
		{
			reader.ReadStartElement("item");
			reader.ReadStartElement("key");
			TKey key = (TKey)keySerializer.Deserialize(reader);
			reader.ReadEndElement();
			reader.ReadStartElement("value");
			TValue value = (TValue)valueSerializer.Deserialize(reader);
			reader.ReadEndElement();
			Add(key, value);
			reader.ReadEndElement();
			reader.MoveToContent();
		}
		reader.ReadEndElement();
	}

	public void WriteXml(XmlWriter writer)
	{
		XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
		XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
		// No xsi/xsd declarations on every key and value.
		XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
		ns.Add("", "");

		foreach (KeyValuePair<TKey, TValue> pair in this)
		{
			writer.WriteStartElement("item");
			writer.WriteStartElement("key");
			keySerializer.Serialize(writer, pair.Key, ns);
			writer.WriteEndElement();
			writer.WriteStartElement("value");
			valueSerializer.Serialize(writer, pair.Value, ns);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
	}
}
