/*
 * Loads XML-serialized settings from Unity Resources. GetFileDirectory maps an XMLFile value to a
 * Resources path, and the DeserializeXML overloads build the path, optionally adding a filename,
 * then parse the TextAsset with XmlSerializer into T. The Serialize overloads resolve paths the
 * same way before reaching the path-based overload.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using System;
using System.Text;

public class Serialization
{
    /// <summary>
    /// Values without a case log an error and yield an empty path.
    /// </summary>
    public static string GetFileDirectory(XMLFile file)
    {
		string directory = string.Empty;
        switch (file)
        {
		case XMLFile.CommonPMSettings:
				directory = "PluginManager/common/iospluginmanager";
			break;
			
		default:
			Debug.LogError("file: " + file.ToString() + " directory is not defined in serialization");
				break;
		
        }

        return directory;
    }

    public static T DeserializeXML<T>(XMLFile directory, string filename)
    {
        return DeserializeXML<T>(GetFileDirectory(directory) + "/" + filename);
    }

    public static T DeserializeXML<T>(XMLFile file)
    {
        return DeserializeXML<T>(GetFileDirectory(file));
    }

    /// <summary>
    /// path is relative to a Resources folder and has no extension; a missing asset leaves ta null,
    /// so reading its bytes throws.
    /// </summary>
    public static T DeserializeXML<T>(string path)
    {
        XmlSerializer deserializer = new XmlSerializer(typeof(T));
        TextAsset ta = Resources.Load(path, typeof(TextAsset)) as TextAsset;
        // The raw file bytes are parsed as stored, so the reader detects the encoding and any
        // byte-order mark.
        Byte[] bytes = ta.bytes;
        MemoryStream memstream = new MemoryStream(bytes);
        object obj = deserializer.Deserialize(memstream);
        memstream.Close();        
        return (T)obj;
    }

    public static void Serialize(object objectToSerialize, XMLFile file)
    {
        Serialize(objectToSerialize, GetFileDirectory(file));
    }

    public static void Serialize(object objectToSerialize, XMLFile directory, string filename)
    {
        Serialize(objectToSerialize, GetFileDirectory(directory) + "/" + filename);
    }

    public static void Serialize(object objectToSerialize, string path)
    {
   }
        

}
/// <summary>
/// Each value needs a matching case in GetFileDirectory.
/// </summary>
public enum XMLFile
{
	 CommonPMSettings,
 
}
