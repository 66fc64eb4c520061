using System.IO;
using IO.Swagger.Model;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Provides local disk saving and loading of a model
/// </summary>
public static class ModelSaver
{

    /// <summary>
    /// Provides the model file path for a given id.
    /// </summary>
    /// <returns>The persistent path for identifier.</returns>
    /// <param name="id">Model Identifier</param>
    public static string PersistentPathForId(string id)
    {
        // Files live under Unity's persistent data path as "<id>.json", e.g. id "abc" gives
        // ".../abc.json".
        return Path.Combine(Application.persistentDataPath, id + ".json");
    }

    /// <summary>
    /// Saves model to the disk.
    /// </summary>
    /// <param name="model">Model to serialize.</param>
    /// <param name="filename">Name of file to save to.</param>
    public static void SaveModelToDisk(ModelObject model, string fileName)
    {
        // write the model to the disk as json, will stream to local text file
        JsonSerializerSettings settings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.All
        };
        // TypeNameHandling.All writes type names into the JSON so derived model types survive a
        // round trip; loading must use the same setting.
        string data = JsonConvert.SerializeObject(model, Formatting.Indented, settings);

        string dataPath = PersistentPathForId(fileName);
        // FileMode.Create overwrites any existing file with the same name.
        FileStream fs = new FileStream(dataPath, FileMode.Create, FileAccess.Write);
        StreamWriter sw = new StreamWriter(fs);
        sw.Write(data);
        sw.Close();
        fs.Close();
    }

    /// <summary>
    /// Loads the model from disk.
    /// </summary>
    /// <returns><c>true</c>, if model from disk was loaded, <c>false</c> otherwise.</returns>
    /// <param name="filename">Filename to load from.</param>
    /// <param name="modelRef">Model reference to fill.</param>
    public static bool LoadModelFromDisk<T>(string filename, ref T modelRef)
    {
        // Load the model from disk as a json text file
        string dataPath = PersistentPathForId(filename);
        // A missing file returns false without logging; read or parse errors are logged and also
        // return false, leaving modelRef unchanged.
        if (File.Exists(dataPath))
        {
            try
            {
                FileStream fs = new FileStream(dataPath, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs);
                string json = sr.ReadToEnd();
                sr.Close();
                fs.Close();

                // Must match the settings used when saving so the embedded type names are
                // honoured.
                JsonSerializerSettings settings = new JsonSerializerSettings()
                {
                    TypeNameHandling = TypeNameHandling.All
                };

                modelRef = JsonConvert.DeserializeObject<T>(json, settings);
                return true;
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error attempting to load model to location: " + dataPath + " => " + e.ToString());
            }
        }
        return false;

    }

    /// <summary>
    /// Deletes saved model from disk.
    /// </summary>
    /// <returns><c>true</c>, if model from disk was deleted, <c>false</c> otherwise.</returns>
    /// <param name="filename">Filename.</param>
    public static bool DeleteModelFromDisk(string filename)
    {
        string dataPath = PersistentPathForId(filename);
        if (File.Exists(dataPath))
        {
            // Errors from the delete are not caught here and reach the caller.
            File.Delete(dataPath);
            return true;
        }
        return false;
    }

}
