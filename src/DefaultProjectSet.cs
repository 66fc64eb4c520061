using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Contains a list of default projects metadata for building with standalone assets.
/// </summary>
public class DefaultProjectSet : MonoBehaviour
{
    public enum Type
    {
        Tile,
        Counter
    }

    /// <summary>
    /// Serializable so Unity can show and store the Projects entries in the inspector.
    /// </summary>
    [System.Serializable]
    public struct DefaultProject
    {
        public string DateFile;
        public string ImageFile;
        public string ThumbnailFile;
        public string Id;
        public Type Type;
    }
    public List<DefaultProject> Projects;
}
