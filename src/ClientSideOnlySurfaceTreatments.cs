/*
 * Builds a surface-treatment data set on the client from configured definitions, with no remote
 * source. When a fetch is requested and the set already holds items, it reports null to
 * RemoteDataReceived. Otherwise it turns each keyed list of definitions into SurfaceTreatment
 * models, using the dictionary key as the id prefix, and hands the whole list to
 * RemoteDataReceived. Definitions without any variations are logged and left out.
 */
using System.Collections.Generic;
using IO.Swagger.Model;
using UnityEngine;

public class ClientSideOnlySurfaceTreatments : AbstractDataSet<SurfaceTreatment> {
	
	/// <summary>
	/// Each key is an id prefix, and its list holds the definitions built under that prefix.
	/// </summary>
	protected Dictionary<string, List<ClientSideSurfaceTreatmentDefinition>> defaultDefinitions;
	public ClientSideOnlySurfaceTreatments(  string cacheKey, Dictionary<string, List<ClientSideSurfaceTreatmentDefinition>> defaultDefinitions) : base(cacheKey, null, null, null) {
		this.defaultDefinitions = defaultDefinitions;
	}
	
	protected override void FetchRemoteData () {
		// If the set already holds items, RemoteDataReceived gets null and no new list is built.
		if (data.Count > 0) {
			RemoteDataReceived (null);
			return;
		}

		MakeDefinitions ();
		
	}

	private void MakeDefinitions() {
		
		// A null or empty map still completes the fetch by reporting an empty list.
		if (defaultDefinitions == null || defaultDefinitions.Count == 0) {
			Debug.LogWarning("You have a ClientSideOnlySurfaceTreatments set, but did not supply default definitions for it to work with!");
			RemoteDataReceived (new List<SurfaceTreatment>());
			return;
		}

		List<SurfaceTreatment> collection = new List<SurfaceTreatment>();

		foreach (var definitionSet in defaultDefinitions) {
			AddDefaultsWithPrefex(definitionSet.Value, definitionSet.Key, ref collection);
		}
		
		RemoteDataReceived (collection);
	}

	private void AddDefaultsWithPrefex(List<ClientSideSurfaceTreatmentDefinition> defaults, string namePrefix, ref List<SurfaceTreatment> collection) {
		
		foreach (var def in defaults) {
			SurfaceTreatment _st = CreateSurfaceTreatment(def,namePrefix);
			// CreateSurfaceTreatment returns null for a definition with no variations, so that
			// definition adds nothing to the collection.
			if (_st != null) {
				collection.Add(_st);
			}
		}

	}



	private SurfaceTreatment CreateSurfaceTreatment(ClientSideSurfaceTreatmentDefinition config, string idPrefix="default") {

		string idSuffix = config.id;
		
		// Only an exact empty string gets a generated suffix, and that suffix then appears in
		// every id derived below.
		if (idSuffix == string.Empty) {
			Debug.LogWarning("You are creating a surface treatment with a null id suffix! it will have a random id generated for it!");
			idSuffix = ModelExtensions.NewGuid ();
		}

		ImageItem img = new ImageItem() {
			Id = idPrefix+"-DTI-" + idSuffix,
			Image = new FileItem() {
				Id = idPrefix+"-DTI-Image-" + idSuffix,
				Url = "http://foo.com/bar1.png",
				Type = "image/png"
			},
			Thumbnail = new FileItem() {
				Id = idPrefix+"-DTI-Thumbnail-" + idSuffix,
				Url = "http://foo.com/bar2.png",
				Type = "image/png"
			}
		};


		// With prefix "tiles" and id "oak", this gives "tiles-SurfTreatment-oak", and the hero
		// image id above is "tiles-DTI-oak".
		string varSuffix = idPrefix+"-SurfTreatment-" + idSuffix;

		List<SurfaceTreatmentVariation> variations = null;

		
		if (config.surfaceVariations.Count == 0) {
			Debug.LogError("All surface treatments now need at least one variation!");
			return null;
		}
		else {
			variations = new List<SurfaceTreatmentVariation>();
			
			// l is the variation index, and it goes into the texture and variation ids so that
			// each one is distinct within the treatment.
			int l = 0;
			foreach (var variation in config.surfaceVariations) {
				
				// Tile height maps to Length, so a 30 x 60 cm tile gives Width 30 and Length 60.
				SizeItem pieceSize = new SizeItem() {
					Width = (float)variation.tileSizeInCm.width,
					Length = (float)variation.tileSizeInCm.height
				};

				SizeItem textureSize = new SizeItem() {
					Width = (float)variation.textureSizeInCm.width,
					Length = (float)variation.textureSizeInCm.height,
				};
			
				// The index is joined straight onto the suffix with no separator, so variation 0
				// of "oak" under "tiles" gets the texture id "tiles-ST-0oak".
				TextureItem texItem = new TextureItem() {
					Id = idPrefix+"-ST-" + l + idSuffix,
					Image = new FileItem() {
						Id = idPrefix+"-ST-Image-" + l + idSuffix,
						Url = "http://foo.com/bar1.png",
						Type = "image/png"
					},
					Thumbnail = new FileItem() {
						Id = idPrefix+"-ST-Thumbnail-" + l + idSuffix,
						Url = "http://foo.com/bar2.png",
						Type = "image/png"
					},
					SizeInCm = textureSize
				};

				texItem.SaveImageTexture (variation.sourceTexture);
				texItem.ImageTexture = null;

				// Each variation points back to its treatment through varSuffix and gets an id
				// such as "tiles-SurfTreatment-oak-VAR-0".
				SurfaceTreatmentVariation stVar = new SurfaceTreatmentVariation() {
					Id = varSuffix + "-VAR-" + l,
					SurfaceTreatmentId = varSuffix,
					SourceTexture = texItem,
					PieceSizeInCm = pieceSize
				};
				
				variations.Add(stVar);
				l++;
			}
		}
			
		

		// The point's x becomes the low bound and its y the high bound of each random percent
		// range.
		var randomWidthPercentRange = new RangeItem() {
			Low = (float)config.widthMinMaxPercent.x,
			High = (float)config.widthMinMaxPercent.y,
		};

		var randomLengthPercentRange = new RangeItem() {
			Low = (float)config.heightMinMaxPercent.x,
			High = (float)config.heightMinMaxPercent.y,
		};


		// Id equals varSuffix, the same value as each variation's SurfaceTreatmentId, while
		// FriendlyName keeps the raw config id even when a suffix was generated.
		SurfaceTreatment st = new SurfaceTreatment () {
			Id = varSuffix,
			HeroImage = img,
			FriendlyName = config.id,
			Color = config.color,
			Suitability = config.suitability,
			Variations = variations,
			FixedWidth = config.isFixedGridWidth,
			FixedLength = config.isFixedGridHeight,
			RandomWidthPercentRange = randomWidthPercentRange,
			RandomLengthPercentRange = randomLengthPercentRange,
			AllowFlipping = config.allowFlipping
		};
		
		return st;
	}


}
