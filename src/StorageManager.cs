/*
 * Stores and loads files as raw bytes or as XML-serialized objects. Each public method that takes
 * a relative path resolves it under Unity's persistent data directory and forwards to the matching
 * *ToLocation method, which works on a full path; callers that already hold a full path can call
 * those directly. XML goes through XmlSerializer instances cached per type in a static dictionary.
 * Reads first check that the file exists, and that check reports and swallows any exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Zenmetor.Crittercism;
using UnityEngine;

public static class StorageManager
{
    static StorageManager()
    {
    }

    public static string TemporaryCachePath
    {
        get { return Application.temporaryCachePath; }
    }

    public static string PersistentDataPath
    {
        get { return Application.persistentDataPath; }
    }

    public static void Write(string path, byte[] data)
    {
        string defaultPath = GetDefaultSavePath(path);
        WriteToLocation(defaultPath, data);
    }

    public static void WriteXml<T>(string path, T data) where T : class
    {
        string defaultPath = GetDefaultSavePath(path);
        WriteXmlToLocation<T>(defaultPath, data);
    }

    public static byte[] Read(string path)
    {
        string defaultPath = GetDefaultSavePath(path);
        return ReadFromLocation(defaultPath);
    }

    public static T ReadXml<T>(string path) where T : class, new()
    {
        string defaultPath = GetDefaultSavePath(path);
        return ReadXmlFromLocation<T>(defaultPath);
    }

    public static void Delete(string path)
    {
        string defaultPath = GetDefaultSavePath(path);
        DeleteFromLocation(defaultPath);
    }

    public static void SetNoBackupFlag(string path, bool value)
    {
        string defaultPath = GetDefaultSavePath(path);
        SetNoBackUpFlagForLocation(defaultPath, value);
    }

    public static bool Exists(string path)
    {
        string defaultPath = GetDefaultSavePath(path);
        return ExistsAtLocation(defaultPath);
    }

    static private string GetDefaultSavePath(string path)
    {
        // Path.Combine appends path to the persistent data directory, so "saves/profile.xml"
        // becomes <persistentDataPath>/saves/profile.xml; Path.Combine returns a path that is
        // already rooted unchanged.
        return Path.Combine(PersistentDataPath, path);
    }

    public static void WriteToLocation(string path, byte[] data)
    {
        // The parent directory is created first because File.WriteAllBytes does not create missing
        // directories; an existing file is overwritten.
        string directoryPath = new FileInfo(path).Directory.FullName;
        if (false == Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }
        File.WriteAllBytes(path, data);
    }

    public static void WriteXmlToLocation<T>(string path, T data) where T : class
    {
        using (MemoryStream stream = new MemoryStream())
        {
            // Uses the runtime type of data rather than T, so a subclass is written with its own
            // serializer; reading uses typeof(T) instead.
            XmlSerializer serializer = GetSerializerForType(data.GetType());
            serializer.Serialize(XmlWriter.Create(stream), data);

            WriteToLocation(path, stream.ToArray());
        }
    }

    public static byte[] ReadFromLocation(string path)
    {
        // Returns null when the file is absent, or when the existence check itself threw.
        if (ExistsAtLocation(path))
        {
            return File.ReadAllBytes(path);
        }
        return null;
    }

    public static T ReadXmlFromLocation<T>(string path) where T : class, new()
    {
        T retValue = null;

        using (MemoryStream stream = new MemoryStream(ReadFromLocation(path)))
        {
            XmlSerializer serializer = GetSerializerForType<T>();
            // With XmlResolver set to null the reader resolves no external resources, such as
            // DTDs, that the XML references; the as cast yields null if the result is not a T.
            retValue = serializer.Deserialize(XmlReader.Create(stream, new XmlReaderSettings { XmlResolver = null })) as T;
        }

        return retValue;
    }

    public static void DeleteFromLocation(string path)
    {
        // File.Delete does not throw when the file does not exist.
        File.Delete(path);
    }

    public static void SetNoBackUpFlagForLocation(string path, bool value)
    {
    }

    public static bool ExistsAtLocation(string path)
    {
        bool fileExists = false;
        try
        {
            // Any exception from the check is reported as a handled exception, and the file is
            // then treated as absent.
            fileExists = File.Exists(path);
        }
        catch (Exception ex)
        {
            Crittercism.LogHandledException(ex);
            fileExists = false;
        }

        return fileExists;
    }

    /// <summary>
    /// Creates the cache on first use and builds one XmlSerializer per type on its first request,
    /// reusing it afterwards, because constructing an XmlSerializer is costly.
    /// </summary>
    private static XmlSerializer GetSerializerForType(Type t)
    {
        if (null == _serializerMap)
        {
            _serializerMap = new Dictionary<Type, XmlSerializer>();
        }

        XmlSerializer serializer = null;
        if (false == _serializerMap.TryGetValue(t, out serializer))
        {
            serializer = new XmlSerializer(t);
            _serializerMap.Add(t, serializer);
        }

        return serializer;
    }

    private static XmlSerializer GetSerializerForType<T>()
    {
        return GetSerializerForType(typeof(T));
    }

    /// <summary>
    /// Shared cache keyed by serialized type; it stays null until the first serializer request.
    /// </summary>
    private static Dictionary<Type, XmlSerializer> _serializerMap;
}
