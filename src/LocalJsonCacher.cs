/*
 * Saves and loads one value of type T as indented JSON, in a file named after the cache key under
 * Application.persistentDataPath. Both directions use TypeNameHandling.All, so type names are
 * written into the JSON and used when reading it back. Failures are logged and reported as false
 * instead of being thrown.
 */
using System;
using UnityEngine;
using System.IO;
using Newtonsoft.Json;

public class LocalJsonCacher<T>
{
    protected string cacheKey;

    public LocalJsonCacher( string cacheKey)
    {
        this.cacheKey = cacheKey;
    }

    protected string FilePath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, cacheKey + ".json");
        }
    }

    public bool HaveCache()
    {
        // Only checks that the file exists, not that it parses; Load can still return false after
        // this returns true.
        return File.Exists(FilePath);
    }

    /// <summary>
    /// content is assigned only after deserialization succeeds, so on failure the caller's value is
    /// left as it was. A missing file throws when the FileStream opens and lands in the catch.
    /// </summary>
    public bool Load(ref T content)
    {
        var target = FilePath;
        try
        {
            var fs = new FileStream(target, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs);
            string json = sr.ReadToEnd();
            sr.Close();
            fs.Close();

            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };
 
            content = JsonConvert.DeserializeObject<T>(json, settings);

            return true;   
        }
        catch (Exception )
        {
            Debug.LogWarning("Failed to load and deserialize a " + typeof(T) + " from "
                + target + " Maybe you never cached it? Call HaveCache first to avoid this.");
        }
        return false;
    }

    public bool Save(T content)
    {
        var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };
        var target = FilePath;
        
        try
        {
            // Serialization runs before the file is opened. A serialization failure therefore
            // leaves any existing file untouched, while FileMode.Create below overwrites it once
            // writing starts.
            var json = JsonConvert.SerializeObject(content, Formatting.Indented, settings);
            FileStream fs = new FileStream(target, FileMode.Create, FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs);
            sw.Write(json);
            sw.Close();
            fs.Close();
            return true;
        }
        catch (Exception ex)
        {
            Debug.LogError("Failed to save content of type " + typeof(T) + " at location: " + target + ex.Message);
        }
        return false;
    }
		
}
