using System;
using UnityEngine;
using IO.Swagger.Api;
using IO.Swagger.Client;
using IO.Swagger.Model;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// Genie Server API handling class.
/// JSON Configured room object definitions that are much like ClientSideOnlySurfaceTreatments, but for large booleans where we need full control of the mesh, etc.
/// We generate one RoomObjectDefinition (and nested variation list) for every clientSideRoomObjectDefinition.
/// </summary>
public class ClientSideOnlyRoomObjectDefinitions : AbstractDataSet<RoomObjectDefinition>
{
    // List of our hard coded config data.
    protected Dictionary<string, List<ClientSideRoomObjectDefinition>> defaultDefinitions;
	
	// Creates the data set from the given static config definitions.
	public ClientSideOnlyRoomObjectDefinitions(string cacheKey, Dictionary<string, List<ClientSideRoomObjectDefinition>> defaultDefinitions) : base(cacheKey, null)
	{
		// The dictionary key of each list becomes the id prefix for every definition in it.
		this.defaultDefinitions = defaultDefinitions;
	}
	
	// This just makes the definitions from the static config info and caches it locally for whatever usage might be happening with them.
	protected override void FetchRemoteData()
	{
		// Any data already loaded, such as from the disk cache, means the definitions are not
		// rebuilt; the null list only completes the fetch.
		if (data.Count > 0)
		{
			RemoteDataReceived(null);
			return;
		}
		MakeDefinitions();
	}
	
	// Makes one RoomObjectDefinition for each grouping of clientSideRoomObjectDefintions config item.
	// Each of those will contain one of more GeometryDefinitions used as variations...
	private void MakeDefinitions()
	{
        // Make a list of the generated definitions.
        List<RoomObjectDefinition> definitions = new List<RoomObjectDefinition>();

        // An empty list is still reported so callers waiting on Fetch are released.
        if(defaultDefinitions == null || defaultDefinitions.Count == 0)
        {
            Debug.LogWarning("You have a ClientSideOnlyRoomObjectDefinitions set, but did not supply default definitions for it to work with!");
            RemoteDataReceived(new List<RoomObjectDefinition>());
            return;
        }
        foreach (KeyValuePair<string, List<ClientSideRoomObjectDefinition>> definitionSet in defaultDefinitions)
        {
            AddDefaultsWithPrefex(definitionSet.Value, definitionSet.Key, ref definitions);
        }
		
		RemoteDataReceived(definitions);
	}

	// Generates ClientOnly side RoomObjectDefinition info.
	private void AddDefaultsWithPrefex(List<ClientSideRoomObjectDefinition> defaults, string namePrefix, ref List<RoomObjectDefinition> collection)
	{
		foreach(ClientSideRoomObjectDefinition configItem in defaults)
		{
			RoomObjectDefinition item = CreateRoomObjectDefinition(configItem, namePrefix);
			if(item != null)
			{
				collection.Add(item);
			}
		}
	}
	
	// Creates a room object definition with it's inner geometry variations.
	private RoomObjectDefinition CreateRoomObjectDefinition(ClientSideRoomObjectDefinition config, string idPrefix = "default")
	{
		string uniqueIDComponent = config.id;
		// Only an exact empty string gets a generated id, and that id differs on every run.
		if(uniqueIDComponent == string.Empty)
		{
			Debug.LogWarning("You are creating a surface treatment with a null id suffix! it will have a random id generated for it!");
			uniqueIDComponent = ModelExtensions.NewGuid();
		}
		
		ImageItem heroAndThumb;
		// Ids join prefix, kind and config id, e.g. prefix "kitchen" and id "7" give
		// "kitchen-ROH-7"; the same config must yield the same ids each time.
		heroAndThumb = new ImageItem() {
            Id = (idPrefix+"-ROH-"+uniqueIDComponent), 
			Image = new FileItem() { Id = idPrefix+"-ROH-Image-"+uniqueIDComponent, Url = string.Empty, Type = "image/png" }, 
			Thumbnail = new FileItem() { Id = idPrefix+"-ROH-Thumbnail-"+uniqueIDComponent, Url = string.Empty, Type = "image/png" }
		};
		// One texture serves as both hero image and thumbnail; the references are cleared after
		// saving so the definition itself holds no texture.
		heroAndThumb.SaveImageTexture(config.heroAndThumbTexture);
		heroAndThumb.SaveThumbnailTexture(config.heroAndThumbTexture);
		heroAndThumb.ImageTexture = null;
		heroAndThumb.ThumbnailTexture = null;
		
		string entityId = idPrefix+"-RoomObjectDefinition-"+uniqueIDComponent;
		List<GeometryDefinition> geometryVariations = null;
        // A config with no variations returns null, and AddDefaultsWithPrefex leaves it out of the
        // set.
        if (config.geometryVariations.Count == 0)
        {
            Debug.LogError("All room object definitions now need at least one variation!");
        }
        else
        {
            geometryVariations = new List<GeometryDefinition>();
            // each geometry definition (JSON ) will be converted from this class to a GenieClientModelHolder.GeometryDefinition
            // it will reference where to locate the mesh file based on the json string defined geometrySource path from the resources folder/
            int variationIdIndex = 0;
            foreach (ClientGeometryDefinitionConfig configVariation in config.geometryVariations)
            {
                GeometryDefinition geometryVariation = new GeometryDefinition()
                {
                    Id = configVariation.id,
                    GeometrySource = configVariation.geometrySource
                };


                geometryVariations.Add(geometryVariation);
                // Ends equal to the number of variations and goes into the texture ids, e.g.
                // prefix "kitchen", two variations and id "7" give "kitchen-RO-27".
                ++variationIdIndex;
            }

            // The config height maps to Length.
            SizeItem sizeInCm = new SizeItem() {
                Width = (float)config.textureSizeInCm.width,
                Length = (float)config.textureSizeInCm.height
            };

            TextureItem texture;
            texture = new TextureItem() {
                Id = idPrefix + "-RO-" + variationIdIndex + uniqueIDComponent,
                Image = new FileItem() { Id = idPrefix + "-RO-Image-" + variationIdIndex + uniqueIDComponent, Url = string.Empty, Type = "image/png" },
                Thumbnail = new FileItem() { Id = idPrefix + "-RO-Thumbnail-" + variationIdIndex + uniqueIDComponent, Url = string.Empty, Type = "image/png" },
                SizeInCm = sizeInCm
            };
            texture.SaveImageTexture(config.texture);
            texture.ImageTexture = null;

            RoomObjectDefinition item = new RoomObjectDefinition()
            {
                Id = entityId,
                HeroImage = heroAndThumb,
                FriendlyName = config.friendlyName,
                Color = config.color,
                Category = config.categoryString,
                Variations = geometryVariations,
                Texture = texture
            };
            return item;
        }

        return null;
	}
}
