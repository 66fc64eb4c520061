/*
 * Serializable settings for one client-defined room object: display fields, category, textures
 * with a size in centimetres, and geometry variation configs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OpenCVForUnity;

[Serializable]
public class ClientSideRoomObjectDefinition {
	public string id;
	public string friendlyName;
	public string color;
	public string categoryString;
	public Texture2D texture;
	public Texture2D heroAndThumbTexture;
	public OpenCVForUnity.Size textureSizeInCm;
	public List<ClientGeometryDefinitionConfig> geometryVariations;
	
	public ClientSideRoomObjectDefinition () {
	}
}
