using System;

/// <summary>
/// The geometry definition JSON configuration class holder.
/// Note that the GeometrySource is located in the Resources folder.
/// We use strings here instead of GenieModelHolder.GeometryDefinition classes since we need to have
/// the Surface Treatment class JSON Serializable.
/// </summary>
[Serializable]
public class ClientGeometryDefinitionConfig
{
    /// <summary>
    /// id becomes the GeometryDefinition Id unchanged, and geometrySource is copied as given.
    /// </summary>
    public string id;
    public string geometrySource;
}
