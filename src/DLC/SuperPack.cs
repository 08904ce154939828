/*
 * Describes the set of downloadable packs: each Record holds a pack's id, hash, size, base URL,
 * base packs and scenes. CreateFromXML builds instances by walking a SuperPack/Records/Record tree
 * with a forward-only reader, and CreateFrom builds them from a record list, keeping the first
 * record per id. The DLC class asks it which pack holds a scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DLC
{
public class SuperPack
{
    public class Logger : LoggerSingleton<SuperPack.Logger>
    {
        public Logger()
        {
            SetLoggerName("DLC.SuperPack");
        }
    }
    /// <summary>
    /// One pack's entry; BaseUrl is not read from XML, and the online provider fills it in.
    /// </summary>
    public class Record
    {
        public string Id;
        public string Hash;
        public int Size;
        public string BaseUrl;
        public List<string> BasePacks = new List<string>();
        public List<string> Scenes = new List<string>();
    }

    public List<Record> Records = new List<Record>();

    /// <summary>
    /// A new empty instance on every call, so records added by one caller do not reach another.
    /// </summary>
    public static SuperPack Empty
    {
        get
        {
            return new SuperPack();
        }
    }

    /// <summary>
    /// Duplicate ids are skipped and the first is kept: ids a, b, a give records a and b.
    /// </summary>
    public static SuperPack CreateFrom(IEnumerable<Record> records)
    {
        var result = new SuperPack();
        foreach (var record in records)
        {
            if (result.Records.Any(r => r.Id == record.Id))
            { 
            }
            else
            {
                result.Records.Add(record);
            }
        }
        return result;
    }

    /// <summary>
    /// Reads elements in fixed order: Id, Hash, BasePacks, Size, Scenes. A different order throws.
    /// A self-closing BasePacks or Scenes element has no end tag to consume, and one written in
    /// full has only its end tag, hence the checks before ReadEndElement.
    /// </summary>
    static Record ReadRecord(System.Xml.XmlReader reader)
    {
        var record = new Record();
        reader.ReadStartElement("Record");
        record.Id = reader.ReadElementString("Id");
        record.Hash = reader.ReadElementString("Hash");
        reader.ReadStartElement("BasePacks");
        if (reader.LocalName == "string")
        {
            do
            {
                record.BasePacks.Add(reader.ReadElementString("string"));
            }
            while (reader.LocalName == "string");
            reader.ReadEndElement();
        }
        else if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName == "BasePacks")
        {
            reader.ReadEndElement();
        }
        // Reads the next element whatever its name and parses it as an int; a non-numeric value
        // throws.
        record.Size = Int32.Parse(reader.ReadElementString());
        reader.ReadStartElement("Scenes");
        if (reader.LocalName == "string")
        {
            do
            {
                record.Scenes.Add(reader.ReadElementString("string"));
            }
            while (reader.LocalName == "string");
            reader.ReadEndElement();
        }
        else if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName == "Scenes")
        {
            reader.ReadEndElement();
        }
        // Closes the Record element.
        reader.ReadEndElement();
        return record;
    }

    /// <summary>
    /// Returns an empty SuperPack when no SuperPack element is found as the root or its following
    /// sibling, or when it has no Records/Record; a malformed record throws from ReadRecord.
    /// </summary>
    public static SuperPack CreateFromXML(Stream stream)
    {
        var result = new SuperPack();
        var settings = new System.Xml.XmlReaderSettings();
        settings.IgnoreComments = true;
        settings.IgnoreWhitespace = true;
        settings.IgnoreProcessingInstructions = true;
        settings.ValidationType = System.Xml.ValidationType.None;
        settings.ValidationFlags = System.Xml.Schema.XmlSchemaValidationFlags.None;

        using (var reader = System.Xml.XmlReader.Create(stream, settings))
        {
            if (reader == null ||
                reader.MoveToContent() != System.Xml.XmlNodeType.Element ||
                (reader.LocalName != "SuperPack" && !reader.ReadToNextSibling("SuperPack")) ||
                !reader.ReadToDescendant("Records") ||
                !reader.ReadToDescendant("Record")
               )
            {
                return result;                
            }

            // Reads records while the reader rests on a Record element, then closes Records.
            do
            {
                result.Records.Add(ReadRecord(reader));
            }
            while (reader.LocalName == "Record");
            reader.ReadEndElement();
        }

        return result;
    }    
    
    /// <summary>
    /// First record whose scene list contains the scene, or null.
    /// </summary>
    public Record GetPackRecordWithScene(string scene)
    {
        return Records.Find(r => r.Scenes.Contains(scene));
    }
   
	/// <summary>
	/// Builds a text dump with one line per record.
	/// </summary>
	string 	LogRecords()
	{
		string	result = "Records:\n";
	
		foreach (var record in Records)
		{
			result += string.Format("Id:{0} Hash:{1} Size:{2} BasePacks:[{3}] Scenes:[{4}]\n",
									record.Id,
									record.Hash,
									record.Size,
                       				string.Join(",", record.BasePacks.ToArray()),
                       				string.Join(",", record.Scenes.ToArray())
			);
		}
		
		return result;
	  }
}
}
