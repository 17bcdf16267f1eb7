/*
 * Holds four of the ShopManager item lists (suits, guns, cars and upgrades) in an XML-serializable
 * form so XmlSerializer can write them to a file or read them from a file or string. Save creates
 * or overwrites the file at path. Load and LoadFromText both read through an XmlReader built by
 * SafeReaderSettings.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

[XmlRoot("ShopManager")]
public class ShopManagerSaver
{   
    /// <summary>
    /// Each list serializes as an element named by XmlArray that holds one XmlArrayItem-named
    /// element per entry, such as a suits element containing suit elements.
    /// </summary>
    [XmlArray("suits")]
    [XmlArrayItem("suit")]
	public List<ShopManager.Item> suits = new List<ShopManager.Item>();

    [XmlArray("guns")]
    [XmlArrayItem("gun")]
    public List<ShopManager.Item> guns = new List<ShopManager.Item>();

    [XmlArray("cars")]
    [XmlArrayItem("car")]
    public List<ShopManager.Item> cars = new List<ShopManager.Item>();

    [XmlArray("upgrades")]
    [XmlArrayItem("upgrade")]
    public List<ShopManager.Item> upgrades = new List<ShopManager.Item>();

    public void Save(string path)
    {
        var serializer = new XmlSerializer(typeof(ShopManagerSaver));
        using(var stream = new FileStream(path, FileMode.Create))
        {
            serializer.Serialize(stream, this);
        }
    }

    public static ShopManagerSaver Load(string path)
    {
        var serializer = new XmlSerializer(typeof(ShopManagerSaver));
        using(var stream = new FileStream(path, FileMode.Open))
        using(var reader = XmlReader.Create(stream, SafeReaderSettings()))
        {
            // Returns null if the root element does not deserialize to ShopManagerSaver; malformed
            // XML makes Deserialize throw InvalidOperationException.
            return serializer.Deserialize(reader) as ShopManagerSaver;
        }
    }
	
	public static ShopManagerSaver LoadFromText(string text) 
    {
		var serializer = new XmlSerializer(typeof(ShopManagerSaver));
		using(var reader = XmlReader.Create(new StringReader(text), SafeReaderSettings()))
		{
			return serializer.Deserialize(reader) as ShopManagerSaver;
		}
	}

    private static XmlReaderSettings SafeReaderSettings()
    {
        var settings = new XmlReaderSettings();
        // A null resolver keeps the reader from fetching external DTDs or entities that the
        // document references.
        settings.XmlResolver = null;
        return settings;
    }
}
