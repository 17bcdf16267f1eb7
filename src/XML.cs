using System.IO;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Turns objects into XML text and back with XmlSerializer.
/// </summary>
public static class XML
{
    public static string Serialize<T>(T obj)
    {
        var serializer = new XmlSerializer(typeof(T));
        using (var writer = new StringWriter())
        {
            serializer.Serialize(writer, obj);
            return writer.ToString();
        }
    }

    public static T Deserialize<T>(string text)
    {
        var serializer = new XmlSerializer(typeof(T));
        var settings = new XmlReaderSettings();
        // No external entities or DTDs are fetched.
        settings.XmlResolver = null;
        using (var reader = XmlReader.Create(new StringReader(text), settings))
        {
            return (T)serializer.Deserialize(reader);
        }
    }
}
