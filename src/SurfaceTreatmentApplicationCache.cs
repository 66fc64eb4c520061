/*
 * Builds Substance procedural materials for surface treatments and room objects and caches them by
 * substance material id, together with each treatment's pattern texture metadata. The first
 * request for an id loads the pattern from the application, from disk or by generating it. Further
 * requests for that id made while the load is pending only queue their callbacks. NotifyCallbacks
 * then hands the finished material, or null on failure, to every queued callback and empties the
 * queue. Materials are instanced from a template through a hidden MeshRenderer, their procedural
 * inputs are set from the selection's SubstanceConfig, and their textures are rebuilt at once.
 * While test substance controls are on, a fresh material is built for each request and is never
 * cached.
 */
using System;
using System.Collections.Generic;
using IO.Swagger.Model;
using UnityEngine;

public class SurfaceTreatmentApplicationCache : MonoBehaviour {
	/// <summary>
	/// Raised when a product's material or pattern fails to load
	/// </summary>
	public delegate void ProductLoadFailure (Product product);
	/// <summary>
	/// Static, so listeners subscribe without a reference to the cache; raised when a pattern or
	/// room object texture cannot be loaded, before the waiting callbacks receive null.
	/// </summary>
	public static ProductLoadFailure OnProductLoadFailed;

	/// <summary>
	/// Anisotropic filtering level given to each generated texture whose name contains "diffuse".
	/// </summary>
	public const int PATTERN_ANISO_LEVEL = 9;
	public const float PATTERN_MIP_BIAS = -1.25f;
	/// <summary>
	/// Returned by GetSecondaryMapScale and written to the height, normal and roughness map scale
	/// inputs when test controls are off.
	/// </summary>
	private const float DEFAULT_SECONDARY_MAP_SCALE = -4f;
	/// <summary>
	/// Template for treatment materials; it is instanced and never modified in place.
	/// </summary>
	public ProceduralMaterial SubstanceMaterial;
	/// <summary>
	/// Template for room object materials, passed as substanceMat to
	/// NewProceduralMaterialForProductSelection.
	/// </summary>
	public ProceduralMaterial SubstanceMaterialRoomObject;

	/// <summary>
	/// Callbacks waiting per material id; a list holding more than one entry means a load for that
	/// id is already running.
	/// </summary>
	protected Dictionary<string, List< Action< ProceduralMaterial >>> materialLoadedCallbacks;
	protected MeshRenderer proceduralMaterialDuplicator;
	/// <summary>
	/// Owner of the duplicator renderer; created lazily and destroyed in OnDestroy.
	/// </summary>
	protected GameObject materialFactoryHelper;

	protected Dictionary<string, ProceduralMaterial> substanceMaterialCache;
	/// <summary>
	/// Pattern items per material id, stored with their image unloaded by AddPatternData.
	/// </summary>
	protected Dictionary<string, TextureItem> patternDataCache;

	public delegate void RequestUsedProductSelections (List<ProductSelection> usedProductSelections);
	/// <summary>
	/// ClearUnused passes an empty list, and each subscriber adds the selections it still uses.
	/// </summary>
	public static RequestUsedProductSelections OnRequestUsedProductSelections;

	/// <summary>
	/// Nothing is evicted when no one subscribes, since no selection could then be proven unused.
	/// </summary>
	public void ClearUnused () {
		if (OnRequestUsedProductSelections != null) {
			List<ProductSelection> usedProductSelections = new List<ProductSelection> ();
			OnRequestUsedProductSelections (usedProductSelections);

			// Keys are collected first because removing from a dictionary while enumerating its
			// Keys throws.
			List<string> keysToRemove = new List<string> ();

			foreach (string key in SubstanceMaterialCache.Keys) {
				bool usedKey = false;
				foreach (ProductSelection currentUsedProductSelection in usedProductSelections) {
					// For example, with cached ids A, B and C and used selections with ids A and
					// B, only C is destroyed.
					if (currentUsedProductSelection.GetSubstanceMaterialId().Equals (key)) {
						usedKey = true;
						break;
					}
				}

				if (usedKey == false) {
					keysToRemove.Add (key);
				}
			}

			foreach (string keyToRemove in keysToRemove) {
				RemoveSubstanceMaterialForKey (keyToRemove);
			}
		}
	}

	public void MaterialForTreatment (SurfaceTreatmentApplication surfaceTreatmentApplication, Action< ProceduralMaterial > onMaterialReady) {
		string key = surfaceTreatmentApplication.GetSubstanceMaterialId ();

		// A cache hit needs both the material and its pattern, because the pattern must be written
		// back to the application; with only a material cached, the load path runs and reuses that
		// material.
		if (!UseTestMaterial() && SubstanceMaterialCache.ContainsKey (key)) {
			if (PatternDataCache.ContainsKey (key)) {
				surfaceTreatmentApplication.Pattern = PatternDataCache [key];
				onMaterialReady (SubstanceMaterialCache [key]);
				return;
			}
		}

		// Queued before the count check, so a request that joins a running load is still notified
		// when it finishes.
		AddCallback (key, onMaterialReady);

		// A second or later entry means the first request's load will notify this callback too.
		if (MaterialLoadedCallbacks.ContainsKey (key) && MaterialLoadedCallbacks [key].Count > 1) {
			return;
		}

		LoadPattern (surfaceTreatmentApplication, (TextureItem textureItem) => {
			if (textureItem == null || textureItem.ImageTexture == null) {
				if (OnProductLoadFailed != null) {
					OnProductLoadFailed (surfaceTreatmentApplication.Product);
				}

				// Every waiting caller gets null, so none is left pending.
				NotifyCallbacks (key, null);
				return;
			}
			
			if(surfaceTreatmentApplication.Pattern == null || surfaceTreatmentApplication.Pattern.ImageTexture == null) {
				if (OnProductLoadFailed != null) {
					OnProductLoadFailed (surfaceTreatmentApplication.Product);
				}

				NotifyCallbacks (key, null);
				return;
			}

			// The material may be cached while its pattern was not, so only the pattern is
			// recorded and the cached material reused.
			if (SubstanceMaterialCache.ContainsKey (key) && !UseTestMaterial ()) {
				AddPatternData (key, surfaceTreatmentApplication.Pattern);
				NotifyCallbacks (key, SubstanceMaterialCache [key]);
				return;
			}

			ProceduralMaterial mat = NewProceduralMaterialForTreatmentApplication (surfaceTreatmentApplication);

			// In test mode each request builds its own material, so tweaked settings are never
			// served from cache.
			if (!UseTestMaterial ()) {
				SubstanceMaterialCache.Add (key, mat);
			}

			AddPatternData (key, surfaceTreatmentApplication.Pattern);
			NotifyCallbacks (key, mat);
		});
	}

	/// <summary>
	/// Same queueing as MaterialForTreatment, but the texture comes from the room object definition
	/// and no pattern is cached.
	/// </summary>
	public void MaterialForRoomObjectSelection (RoomObjectSelection roomObjectSelection, Action< ProceduralMaterial > onMaterialReady) {
		string key = roomObjectSelection.GetSubstanceMaterialId ();

		if (!UseTestMaterial() && SubstanceMaterialCache.ContainsKey (key)) {
			onMaterialReady (SubstanceMaterialCache [key]);
			return;
		}
		AddCallback (key, onMaterialReady);

		if (MaterialLoadedCallbacks.ContainsKey (key) && MaterialLoadedCallbacks [key].Count > 1) {
			return;
		}

		TextureItem textureItem = roomObjectSelection.RoomObjectDefinition ().Texture;
		// A missing definition texture only logs a warning; OnProductLoadFailed is not raised on
		// this path.
		if (textureItem == null) {
			Debug.LogWarning ("Texture of RoomObjectDefinition is null.");
			NotifyCallbacks (key, null);
			return;
		}
		textureItem.LoadImage ((Texture2D texture) => {
			if (texture == null) {
				if (OnProductLoadFailed != null) {
					OnProductLoadFailed (roomObjectSelection.Product);
				}

				NotifyCallbacks (key, null);

				return;
			}
			if (SubstanceMaterialCache.ContainsKey (key) && !UseTestMaterial ()) {
				NotifyCallbacks (key, SubstanceMaterialCache [key]);
				return;
			}

			ProceduralMaterial mat = NewProceduralMaterialForRoomObjectSelection (roomObjectSelection);

			if (!UseTestMaterial ()) {
				SubstanceMaterialCache.Add (key, mat);
			}

			NotifyCallbacks (key, mat);
		});
	}

	/// <summary>
	/// Returns null until a pattern for this id has been cached by a completed load.
	/// </summary>
	public TextureItem GetPatternData (SurfaceTreatmentApplication forTreatment) {
		string cacheKey = forTreatment.GetSubstanceMaterialId ();
		if (PatternDataCache.ContainsKey (cacheKey)) {
			return PatternDataCache [cacheKey];
		}
		return null;
	}

	private void AddPatternData (string key, TextureItem item) {
		// The image is unloaded even when the key already exists, so the cache keeps size and ids
		// rather than texture memory; an existing entry is kept and the new item is not stored.
		item.UnloadImage ();

		if (!PatternDataCache.ContainsKey (key)) {
			PatternDataCache.Add (key, item);
		}
	}

	private void AddCallback (string key, Action< ProceduralMaterial > callback) {
		if (!MaterialLoadedCallbacks.ContainsKey (key)) {
			MaterialLoadedCallbacks.Add (key, new List< Action< ProceduralMaterial > >());
		}

		MaterialLoadedCallbacks [key].Add (callback);
	}

	/// <summary>
	/// Callbacks run in the order they were added; clearing afterwards lets the next request for
	/// the key start a new load.
	/// </summary>
	private void NotifyCallbacks (string key, ProceduralMaterial material) {
		if (MaterialLoadedCallbacks.ContainsKey (key)) {
			foreach (Action< ProceduralMaterial > callback in MaterialLoadedCallbacks[key]) {
				callback (material);
			}
			MaterialLoadedCallbacks[key].Clear ();
		}
	}

	protected Dictionary<string, List< Action< ProceduralMaterial >>> MaterialLoadedCallbacks {
		get {
			if (materialLoadedCallbacks == null) {
				materialLoadedCallbacks = new Dictionary<string, List< Action< ProceduralMaterial >>> ();
			}

			return materialLoadedCallbacks;
		}
	}

	/// <summary>
	/// Assigning a template to this renderer and reading back its material yields an instance the
	/// cache can configure and own.
	/// </summary>
	protected MeshRenderer ProceduralMaterialDuplicator {
		get {
			if (proceduralMaterialDuplicator == null) {
				materialFactoryHelper = new GameObject ();
				proceduralMaterialDuplicator = materialFactoryHelper.AddComponent<MeshRenderer> ();
				materialFactoryHelper.name = "ProceduralMaterialFactory";
			}

			return proceduralMaterialDuplicator;
		}
	}

	/// <summary>
	/// Only the helper object is destroyed here; cached materials are released through
	/// RemoveSubstanceMaterialForKey.
	/// </summary>
	void OnDestroy () {
		if (materialFactoryHelper != null) {
			Destroy (materialFactoryHelper);
			materialFactoryHelper = null;
			proceduralMaterialDuplicator = null;
		}
	}

	protected Dictionary<string, ProceduralMaterial> SubstanceMaterialCache {
		get {
			if (substanceMaterialCache == null) {
				substanceMaterialCache = new Dictionary<string, ProceduralMaterial> ();
			}

			return substanceMaterialCache;
		}
	}

	protected Dictionary<string, TextureItem> PatternDataCache {
		get {
			if (patternDataCache == null) {
				patternDataCache = new Dictionary<string, TextureItem> ();
			}
			return patternDataCache;
		}
	}

	/// <summary>
	/// Falls back to a TextureItem saved on disk under the generated pattern texture id; returns
	/// null when none was saved.
	/// </summary>
	protected TextureItem GetPattern (SurfaceTreatmentApplication forTreatment) {
		if (forTreatment.Pattern == null) {
			TextureItem loadItem = null;
			if (ModelSaver.LoadModelFromDisk<TextureItem> (forTreatment.GetGeneratedPatternTextureId (), ref loadItem)) {
				return loadItem;
			}
			return null;
		} else {
			return forTreatment.Pattern;
		}
	}

	/// <summary>
	/// Both the service setting and the editor toggle must be on.
	/// </summary>
	protected bool UseTestMaterial () {
		return Singleton<ServiceConfiguration>.Instance.AllowSubstanceTweaks && Singleton<ProjectEditor>.Instance.TestSubstanceControlsOn;
	}

	/// <summary>
	/// Returns null, after logging an error, when texture is null; otherwise returns a configured
	/// instance of substanceMat, or of SubstanceMaterial when substanceMat is null.
	/// </summary>
	protected ProceduralMaterial NewProceduralMaterialForProductSelection (ProductSelection productSelection, Texture2D texture, ProceduralMaterial substanceMat = null) {
		// Test mode takes every setting from the editor's test config instead of the selection.
		SubstanceConfig substanceConfig = UseTestMaterial() ? Singleton<ProjectEditor>.Instance.TestSubstanceConfig : productSelection.SubstanceConfig();

		if (substanceMat == null) {
			this.ProceduralMaterialDuplicator.material = SubstanceMaterial;
		} else {
			this.ProceduralMaterialDuplicator.material = substanceMat;
		}

		ProceduralMaterial procMat = (ProceduralMaterial) this.ProceduralMaterialDuplicator.material;
		
		Texture2D inputTex = Singleton<ProjectEditor>.Instance.DefaultNullTexture;
		if (texture != null) {
			inputTex = texture;
		} else {
			Debug.LogError ("ERROR: Attempting to create a procedural material without a texture!");
			return null;
		}

		float secondaryMapScale = this.UseTestMaterial() ? Singleton<ProjectEditor>.Instance.TestSubstanceSecondaryMapScale : GetSecondaryMapScale(inputTex.width);
		bool forceUseStandardShader = this.UseTestMaterial () ? Singleton<ProjectEditor>.Instance.ForceUseStandardShader : false;

		// Each input is set only if the template exposes it, so templates with different inputs
		// share this method.
		if (procMat.HasProceduralProperty ("input")) {
			procMat.SetProceduralTexture ("input", inputTex);
		}

		if (procMat.HasProceduralProperty ("seamDepth")) {
			procMat.SetProceduralFloat ("seamDepth", substanceConfig.SeamDepth.GetValueOrDefault());
		}

		if (procMat.HasProceduralProperty ("normalMapStrength")) {
			procMat.SetProceduralFloat ("normalMapStrength", substanceConfig.NormalMapStrength.GetValueOrDefault());
		}

		if (procMat.HasProceduralProperty ("heightMapStrength")) {
			procMat.SetProceduralFloat ("heightMapStrength", substanceConfig.HeightMapStrength.GetValueOrDefault());
		}

		float metallicMapStrength = substanceConfig.MetallicMapStrength.GetValueOrDefault();
		if (procMat.HasProceduralProperty ("metallicStrength")) {
			procMat.SetProceduralFloat ("metallicStrength", metallicMapStrength);
		}

		float roughnessMapStrength = substanceConfig.RoughnessMapStrength.GetValueOrDefault();
		if (procMat.HasProceduralProperty ("roughnessMapStrength")) {
			procMat.SetProceduralFloat ("roughnessMapStrength", roughnessMapStrength);
		}

		if (procMat.HasProceduralProperty ("useNoiseForMaps")) {
			procMat.SetProceduralBoolean ("useNoiseForMaps", substanceConfig.UseNoiseForMaps.GetValueOrDefault());
		}
			
		if (procMat.HasProceduralProperty ("heightMapScale")) {
			procMat.SetProceduralFloat ("heightMapScale", secondaryMapScale);
		}

		if (procMat.HasProceduralProperty ("normalMapScale")) {
			procMat.SetProceduralFloat ("normalMapScale", secondaryMapScale);
		}

		if (procMat.HasProceduralProperty ("roughnessMapScale")) {
			procMat.SetProceduralFloat ("roughnessMapScale", secondaryMapScale);
		}

		// The size input takes log2 values: a 1024x512 texture gives (10, 9); sizes that are not
		// powers of two give fractions.
		float log2width = Mathf.Log (inputTex.width, 2.0f);
		float log2height = Mathf.Log (inputTex.height, 2.0f);
		procMat.SetProceduralVector ("$outputsize", new Vector4 (log2width, log2height, 0.0f, 0.0f));

		// Glossiness and gloss map scale both receive the same config value.
		procMat.SetFloat ("_Glossiness", substanceConfig.Glossiness.GetValueOrDefault());
		procMat.SetFloat ("_GlossMapScale", substanceConfig.Glossiness.GetValueOrDefault());

		// Textures are rebuilt synchronously so the generated textures exist for the filtering
		// loop below.
		procMat.RebuildTexturesImmediately ();

		// Only possible in test mode, where the editor may force the Standard shader.
		if (forceUseStandardShader) {
			procMat.shader = Shader.Find ("Standard");
		}

		Texture[] textures = procMat.GetGeneratedTextures ();

		foreach(Texture targetTexture in textures) {
			if (targetTexture.name.Contains("diffuse")) {
				targetTexture.anisoLevel = SurfaceTreatmentApplicationCache.PATTERN_ANISO_LEVEL;
				targetTexture.mipMapBias = Singleton<ProjectEditor>.Instance.MipMapBiasValue;
			}
		}

		return procMat;
	}

	/// <summary>
	/// inputWidth is not used; the result is DEFAULT_SECONDARY_MAP_SCALE, -4.
	/// </summary>
	protected float GetSecondaryMapScale(int inputWidth) {
		float secondaryScale = (float) DEFAULT_SECONDARY_MAP_SCALE;
		return secondaryScale;
	}

	/// <summary>
	/// Passes the pattern image when loaded, else null; the seam color is then set from the
	/// application if the template has that input.
	/// </summary>
	protected ProceduralMaterial NewProceduralMaterialForTreatmentApplication(SurfaceTreatmentApplication treatmentApplication) {
		Texture2D inputTex = null;
		if (treatmentApplication.Pattern != null && treatmentApplication.Pattern.ImageTexture != null) {
			inputTex = treatmentApplication.Pattern.ImageTexture;
		}

		ProceduralMaterial mat = NewProceduralMaterialForProductSelection (treatmentApplication, inputTex);

		if (mat.HasProceduralProperty ("seamColor")) {
			mat.SetProceduralColor ("seamColor", treatmentApplication.SeamColorRGB ());
		}

		return mat;
	}

	/// <summary>
	/// Uses the definition's loaded image, or the editor's default null texture when it is not
	/// loaded, with the room object template.
	/// </summary>
	protected ProceduralMaterial NewProceduralMaterialForRoomObjectSelection(RoomObjectSelection roomObjectSelection)
    {
		Texture2D inputTex = Singleton<ProjectEditor>.Instance.DefaultNullTexture;
        Texture2D defTexture = roomObjectSelection.RoomObjectDefinition().Texture.ImageTexture;
        if (defTexture != null)
        {
            inputTex = defTexture;
        }

		ProceduralMaterial mat = NewProceduralMaterialForProductSelection (roomObjectSelection, inputTex, SubstanceMaterialRoomObject);

		return mat;
	}

	protected void RemoveSubstanceMaterialForKey (string key) {
		if (SubstanceMaterialCache.ContainsKey (key)) {
			// The material is destroyed before its entry is dropped, since removing the reference
			// alone does not free a Unity object.
			Destroy (SubstanceMaterialCache [key]);
			SubstanceMaterialCache.Remove (key);
		} else {
			Debug.Log ("Attempting to remove a material from cache that doesn't exist! This shouldn't happen! Cache key: " + key);
		}
	}


	/// <summary>
	/// Logs the material cache with an estimated size per entry, then each cached pattern's size in
	/// centimetres and whether its image is loaded.
	/// </summary>
	public void PrintCache (string prefix = "") {
		string cacheString = prefix + "MaterialsCache: " + SubstanceMaterialCache.Count + "\n";

		string mbString = string.Empty;
		string sizeString = string.Empty;


		int totalWidth = 0;
		int totalHeight = 0;
		float totalMB = 0;

		foreach (var obj in SubstanceMaterialCache) {
			Texture[] textures = obj.Value.GetGeneratedTextures ();
			sizeString += obj.Key + ": ";

			totalWidth = 0;
			totalHeight = 0;

			foreach (var tex in textures) {
				sizeString += " (" + tex.name + " @ " + tex.width + "," + tex.height + " );  ";
				totalWidth += tex.width;
				totalHeight += tex.height;
			}

			// Widths and heights of an entry's textures are summed separately and then multiplied:
			// two 512x512 textures give 1024*1024*4/1024/1000, about 4.10.
			float objMB = (float)(totalWidth * totalHeight * 4) / 1024 / 1000;
			totalMB += objMB;
			sizeString += "(mb? " + objMB.ToString ("##.00") + ") \n";
		}

		mbString = "MB?: " + totalMB.ToString ("##.00") + "\n";
		cacheString += (mbString + sizeString + "=============\n");

		string patternString = "Pattern Cache: " + PatternDataCache.Count + "\n";
		sizeString = string.Empty;
		foreach (var obj in PatternDataCache) {
			bool hasLoadedTexture = obj.Value.ImageTexture != null;
			sizeString += obj.Key + ": cm size: (" + obj.Value.SizeInCm.Width.ToString () + ", " + obj.Value.SizeInCm.Length.ToString () + ") Loaded Texture: " + hasLoadedTexture.ToString () + "\n";
		}
		patternString += sizeString;

		Debug.Log (cacheString);
		Debug.Log (patternString);
	}

	/// <summary>
	/// Calls onLoad with a pattern whose image is loaded, reading it from the application or from
	/// disk, or generating it when neither yields an image; onLoad gets null when the source
	/// texture cannot be loaded.
	/// </summary>
	protected void LoadPattern(SurfaceTreatmentApplication treatmentApplication, Action<TextureItem> onLoad) {
		// No pattern set: try the saved copy, else generate a new one.
		if (treatmentApplication.Pattern == null) {
			TextureItem cachedItem = GetPattern (treatmentApplication);

			if (cachedItem != null) {
				treatmentApplication.Pattern = cachedItem;

				if (treatmentApplication.Pattern.ImageTexture == null) {
					treatmentApplication.Pattern.LoadImage((Texture2D texture) => {
						if (texture == null) {
							// the saved pattern's texture was missing or corrupt, so re-create it
							GeneratePatternTextureItem(treatmentApplication, onLoad);
						} else {
							if (onLoad != null) {
								onLoad(cachedItem);
							}
						}
					});
				} else {
					if (onLoad != null) {
						onLoad (cachedItem);
					}
				}
			} else {
				GeneratePatternTextureItem(treatmentApplication, onLoad);
			}
		} else if (treatmentApplication.Pattern.ImageTexture == null) {
			// A pattern is set but its image is not in memory, so it is loaded and stored back on
			// the pattern.
			treatmentApplication.Pattern.LoadImage((Texture2D loadedTexture) => {
				if (loadedTexture == null) {
					// the saved pattern's texture was missing or corrupt, so re-create it
					GeneratePatternTextureItem(treatmentApplication, onLoad);
				} else {
					treatmentApplication.Pattern.ImageTexture = loadedTexture;
					if (onLoad != null) {
						onLoad(treatmentApplication.Pattern);
					}
				}});
		} else {
			if (onLoad != null) {
				onLoad (treatmentApplication.Pattern);
			}
		}
	}

	/// <summary>
	/// Builds the pattern from the variation's source texture using the tile pattern's config, then
	/// saves the item and its image to disk under the generated pattern id, where GetPattern finds
	/// them next time.
	/// </summary>
	private void GeneratePatternTextureItem(SurfaceTreatmentApplication treatmentApplication, Action<TextureItem> onLoad) {
		TilePattern tilePattern = Singleton<GenieDataLibrary>.Instance.GetTilePattern(treatmentApplication.GetTilePatternId());
		PatternCreatorConfig config = new PatternCreatorConfig (tilePattern);

		TilePatternCreator creator = new TilePatternCreator(config, treatmentApplication);

		treatmentApplication.SurfaceTreatmentVariation.SourceTexture.LoadImage((Texture2D sourceTexture) => {
			// A missing source texture ends with onLoad(null), which MaterialForTreatment reports
			// as a load failure.
			if (sourceTexture == null) {
				if (onLoad != null) {
					onLoad (null);
				}
				return;
			}

			SurfaceTreatmentPattern surfaceTreatmentPattern = creator.CreatePattern (sourceTexture);

			Texture2D patternTexture = surfaceTreatmentPattern.Texture;
			float width = surfaceTreatmentPattern.WidthInCm;
			float height = surfaceTreatmentPattern.HeightInCm;

			string baseTextureId = treatmentApplication.GetGeneratedPatternTextureId();
			// Image and thumbnail ids are derived from the base id: "X" gives "X-Img" and
			// "X-Thumb".
			string imageId = baseTextureId + "-Img";
			string thumbnailId = baseTextureId + "-Thumb";

			SizeItem size = new SizeItem () {
				Width = width,
				Length = height
			};

			TextureItem textureItem = new TextureItem () {
				Id = baseTextureId,
				Image = new FileItem () {
					Id = imageId,
					Url = "http://foo.com/bar1.png", // Dummy URL
					Type = "image/png"
				},
				Thumbnail = new FileItem () { 
					Id = thumbnailId,
					Url = "http://foo.com/bar2.png", // Dummy URL
					Type = "image/png"
				},
				SizeInCm = size
			};

			// Assigned before saving so the application and the disk copy share one item.
			treatmentApplication.Pattern = textureItem;
			ModelSaver.SaveModelToDisk (treatmentApplication.Pattern, treatmentApplication.Pattern.Id);

			// The seam color comes from the tile pattern config, so it is reset each time a
			// pattern is generated.
			treatmentApplication.SeamColor = (new ColorItem ()).Apply (config.SeamColorRGB);

			textureItem.SaveImageTexture (patternTexture);
			// The source image is unloaded once the pattern texture exists, since it is no longer
			// needed.
			treatmentApplication.SurfaceTreatmentVariation.SourceTexture.UnloadImage ();

			if (onLoad != null) {
				onLoad (textureItem);
			}
		});
	}
}
