/*
 * Keeps the user's Project objects in an in-memory dictionary keyed by project id, persists each
 * one as <id>.json under Application.persistentDataPath using Json.NET type names, and records the
 * list of ids in PlayerPrefs so they can be reloaded later. The first RetrieveProjects call on an
 * empty cache loads those ids from disk and then runs EnsureDefaults, which copies missing default
 * projects and their image files from streaming assets and replaces ids that repeat across
 * defaults. The current project is tracked by id, and only projects already in the cache can
 * become current. Deleting a project reruns EnsureDefaults, so a deleted default comes back.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IO.Swagger.Model;
using Newtonsoft.Json;
using UnityEngine;

public class ProjectCache : MonoBehaviour
{
	/// <summary>
	/// PlayerPrefs key under which SaveKeys stores, and LoadProjects reads, the array of cached
	/// project ids.
	/// </summary>
	const string PROJECT_IDS = "PROJECT_IDS";

	public delegate void DefaultsLoadedDelegate();

	/// <summary>
	/// Static, so every ProjectCache instance raises the same subscribers. It is invoked after an
	/// EnsureDefaults run in which at least one default was missing from the cache, even if
	/// creating it failed.
	/// </summary>
	public static DefaultsLoadedDelegate OnDefaultsLoaded;

	/// <summary>
	/// Supplied from outside; without it EnsureDefaults adds nothing and IsDefault always returns
	/// false. EnsureDefaults may shorten its Projects list when tiles or countertops are
	/// disallowed.
	/// </summary>
	private DefaultProjectSet defaultProjects;

	/// <summary>
	/// Set true by AddProject with makeCurrent or by ForceCurrentProjectNew, and reset to false
	/// whenever a project is made current through either setter.
	/// </summary>
	private bool currentProjectIsNew;
	public DefaultProjectSet DefaultProjects
	{
		set { defaultProjects = value; }
	}
	public bool CurrentProjectIsNew
	{
		get { return this.currentProjectIsNew; }
		protected set { this.currentProjectIsNew = value; }
	}
	
	private IProjectRoomConfigurator configDelegate;
	public IProjectRoomConfigurator ConfigDelegate
	{
		set
		{
			this.configDelegate = value;
		}

		get
		{
			return configDelegate;
		}
	}

	private string currentProjectId;
	public Project CurrentProject
	{
		get
		{
			// Returns null both when no id is set and when that id's entry has since left the
			// cache, for example after DeleteAll.
			if (currentProjectId != null && InMemoryCache.ContainsKey(currentProjectId))
			{
				return InMemoryCache[currentProjectId].CachedObject;
			}
			else
			{
				return null;
			}
		}
		
		set
		{
			// The project must not be null and must already be cached (SaveProject adds it);
			// otherwise an error is logged and the current project stays as it was.
			if (InMemoryCache.ContainsKey(value.Id))
			{
				currentProjectId = value.Id;
				CurrentProjectIsNew = false;
			}
			else
			{
				Debug.LogError("Setting a new project to current, but it's not one of ours");
            }
		}
	}
	public string CurrentProjectId
	{
		set
		{
			// Unknown ids are ignored silently, unlike the CurrentProject setter, which logs an
			// error.
			if (InMemoryCache.ContainsKey(value))
			{
				currentProjectId = value;
				CurrentProjectIsNew = false;
			}
		}

		get { return currentProjectId; }
	}
	
	public Project GetProject(string id)
	{
		if (InMemoryCache.ContainsKey(id))
		{
			var retVal = InMemoryCache[id].CachedObject;
			return retVal;
		}

		return null;
	}

	/// <summary>
	/// Coroutine that hands every cached project to projectsRetrieved once loading is done. Disk
	/// loading runs only while the cache is empty, so once anything is cached the callback receives
	/// just the cached entries.
	/// </summary>
	public IEnumerator RetrieveProjects(System.Action<List<Project>> projectsRetrieved)
	{
		List<Project> projects = new List<Project>();
		if (InMemoryCache.Count == 0)
		{
			yield return LoadProjects();
		}
		
		foreach (var item in InMemoryCache)
		{
			projects.Add(item.Value.CachedObject);
		}
		projectsRetrieved(projects);
	}
	
	public List<string> Keys
	{
		get
		{
			List<string> keys = new List<string>();
			if (InMemoryCache.Count > 0)
			{
				foreach (var item in InMemoryCache)
				{
					keys.Add(item.Key);
				}
			}
			return keys;
		}
	}
	
	private Dictionary<string, CacheEntry<Project>> inMemoryCache;
	private Dictionary<string, CacheEntry<Project>> InMemoryCache
	{
		get
		{
			if (inMemoryCache == null)
			{
				inMemoryCache = new Dictionary<string, CacheEntry<Project>>();
			}

			return inMemoryCache;
		}
	}

	/// <summary>
	/// Reads the saved ids, loads each file and caches the ones that parse. A missing or unreadable
	/// file yields null and is skipped, and a repeated id keeps its first entry. Defaults are
	/// ensured afterwards, so a default already saved under PROJECT_IDS is found in the cache and
	/// is not recreated.
	/// </summary>
	private IEnumerator LoadProjects()
	{
		var projectIds = PlayerPrefsX.GetStringArray(PROJECT_IDS);

        for (var i = 0; i < projectIds.Length; ++i)
		{
			var project = LoadProject(projectIds[i]);
			if (project != null)
			{
				if (!InMemoryCache.ContainsKey(project.Id))
				{
					InMemoryCache.Add(project.Id, new CacheEntry<Project>(project.Id, System.DateTime.UtcNow, project));
				}
				else
				{
					Debug.LogError("ProjecCache::LoadProjects - key alerady exists: "+project.Id);
				}
			}
		}
		yield return EnsureDefaults();
	}

	// Add defaults from file if not loaded
	private IEnumerator EnsureDefaults()
	{
		bool addedProjects = false;
		
		// these dictionaries are used to mark where we are
		// defaults may contain duplicate resources as we 
		// are copying them from a read only location
		ResetDefaultIdMarkerDictionaries();
		
		if (defaultProjects != null)
		{
			// remove default tiles if not allowed
			if (!ApplicationConfig.AllowTiles())
			{
				// This overwrites defaultProjects.Projects, so the removed tile and counter
				// defaults also stop counting for IsDefault.
				defaultProjects.Projects = defaultProjects.Projects.Where(X => !(X.Type == DefaultProjectSet.Type.Tile)).ToList();
			}
 			// remove default cunters if not allowed
			if (!ApplicationConfig.AllowCountertops())
			{
				defaultProjects.Projects = defaultProjects.Projects.Where(X => !(X.Type == DefaultProjectSet.Type.Counter)).ToList();
			}
			
			var defaults = defaultProjects.Projects;


			foreach (var projDefault in defaults)
			{
				// Only defaults missing from the cache are handled: an existing persistent file is
				// reloaded as it is, otherwise the project is rebuilt from streaming assets.
				// addedProjects is set in both cases, even when the copy fails.
				if (!InMemoryCache.ContainsKey(projDefault.Id))
				{
					// Create the project if it doesn't exist in the persistent data path, otherwise reload it from there.
					string fileLocation = PersistentPathForId(projDefault.Id);

					// If File doesn't exist, create it
					if (!File.Exists(fileLocation))
					{
						yield return CreateProjectFromDefault(projDefault);
					}
					else // update it
					{
						yield return ReloadProject(projDefault.Id);
					}
					addedProjects = true;
				}
			}
		}
		
		if (addedProjects && OnDefaultsLoaded != null)
		{
			OnDefaultsLoaded();
		}
		
		// Runs on every pass, so the saved id list matches the cache once defaults have been
		// added.
		SaveKeys();
	}

	/// <summary>
	/// Loads the default's JSON from streaming assets and gives a new GUID to any photo, image,
	/// file, thumbnail or surface id that another default already used in this run. It then copies
	/// the photo image, its thumbnail and each surface mask texture into the persistent path, and
	/// saves the project only if the image and thumbnail copies both succeeded.
	/// </summary>
	IEnumerator CreateProjectFromDefault(DefaultProjectSet.DefaultProject defaultProj)
	{
		Project newProj = null;
		yield return LoadProjectFromStreamingAssets(defaultProj.Id, (Project projectLoaded) =>
		{
			newProj = projectLoaded;
		});

		if (newProj == null)
		{
			Debug.LogWarning(">>>> Unable to copy project json for default project: " + defaultProj.Id);
			yield break;
		}

		// Both flags start true so that a project without a photo image still saves; they turn
		// false only once there is an image to copy, and each copy callback then sets its own
		// flag.
		var imageSuccessful = true;
		var thumbSuccessful = true;
		// this part is a bit handy - copy the imgs in!
		if (newProj != null && newProj.DefaultView() != null)
		{
			// prevent duplicate ids
			if (newProj.DefaultView().Photo != null)
			{
				var image = newProj.DefaultView().Photo.Image;
				// prevent duplicate ids
				var photoId = newProj.DefaultView().Photo.Id;
				// A false result means another default in this run already used the id, so this
				// project gets a fresh GUID in its place.
				if (!MarkPhotoIdUsed(photoId, newProj.Id))
				{
					Debug.LogWarning("EDITOR PAY ATTENTION--->Fixing Project " + newProj.Id + " Has a dupe Photo id. You must copy back to Streaming assets after this run!");
					newProj.DefaultView().Photo.Id = ModelExtensions.NewGuid();
				}

				if (image != null)
				{
					imageSuccessful = false;
					thumbSuccessful = false;
					var imageId = image.Id;
					// prevent duplicate ids
					if (!MarkImageObjIdUsed(imageId, newProj.Id))
					{
						Debug.LogWarning("EDITOR PAY ATTENTION--->Fixing Project " + newProj.Id + " Has a dupe Image id. You must copy back to Streaming assets after this run!");
						image.Id = ModelExtensions.NewGuid();
					}

					var fileId = image.Image.Id;
					// prevent duplicate ids
					if (!MarkFileIdUsed(fileId, newProj.Id))
					{
						Debug.LogWarning("EDITOR PAY ATTENTION--->Fixing Project " + newProj.Id + " Has a dupe image id. You must copy back to Streaming assets after this run!");
						image.Image.Id = ModelExtensions.NewGuid();
					}

					var imageSourcePath = System.IO.Path.Combine(Application.streamingAssetsPath, image.Image.GetFilename());
					var imageDestinationPath = System.IO.Path.Combine(Application.persistentDataPath, image.Image.GetFilename());
					yield return Singleton<FileUtils>.Instance.CopyAsset(imageSourcePath, imageDestinationPath, (bool wasSuccessful) => { imageSuccessful = wasSuccessful; }, false);

					var thumbFileId = image.Thumbnail.Id;
					// prevent duplicate ids
					if (!MarkFileIdUsed(thumbFileId, newProj.Id))
					{
						Debug.LogWarning("EDITOR PAY ATTENTION--->Fixing Project " + newProj.Id + " Has a dupe Thumbnail id. You must copy back to Streaming assets after this run!");
						image.Thumbnail.Id = ModelExtensions.NewGuid();
					}

					var thumbImageSourcePath = System.IO.Path.Combine(Application.streamingAssetsPath, image.Thumbnail.GetFilename());
					var thumbImageTargetPath = System.IO.Path.Combine(Application.persistentDataPath, image.Thumbnail.GetFilename());
					yield return Singleton<FileUtils>.Instance.CopyAsset(thumbImageSourcePath, thumbImageTargetPath,
						(bool wasSuccessful) =>
						{
							thumbSuccessful = wasSuccessful;
						}, false);
					}
				}

			foreach (var surface in newProj.DefaultView().Surfaces)
			{
				var surfaceId = surface.Id;
				// prevent duplicate ids
				if (!MarkSurfaceIdUsed(surfaceId, newProj.Id))
				{
					// reset the id proj id duplicated will work
					surface.Id = ModelExtensions.NewGuid();
					Debug.LogWarning("EDITOR PAY ATTENTION--->Fixing Project " + newProj.Id + " Has a dupe Surface id. You must copy back to Streaming assets after this run!");
				}
				var maskTextureFilename = surface.GetMaskTextureFilename();

				var maskTextureSourcePath = System.IO.Path.Combine(Application.streamingAssetsPath, maskTextureFilename);
				var maskTextureDestinationPath = System.IO.Path.Combine(Application.persistentDataPath, maskTextureFilename);
				// Mask copies pass no callback, so their success has no effect on whether the
				// project is saved.
				yield return Singleton<FileUtils>.Instance.CopyAsset(maskTextureSourcePath, maskTextureDestinationPath, null, true);
			}
		}

		// judicial use of the && operator here..
		if (imageSuccessful && thumbSuccessful)
		{
			// SaveProject writes the persistent JSON and adds the project to both the cache and
			// the saved id list.
			SaveProject(newProj);
		}
		else
		{
			Debug.LogWarning(">>>> Unable to copy thumbnail or image for deault project: " + defaultProj.Id);
			yield break;
		}
	}

	public bool IsDefaultClone(string pid)
	{
		var p = GetProject(pid);
		return p != null && (p.IsSampleClone ?? false);
	}
	
	/// <summary>
	/// Matches pid against the ids in the current default set only, not against what is cached.
	/// </summary>
	public bool IsDefault(string pid)
	{
		if (defaultProjects != null)
		{
			var defaults = defaultProjects.Projects;
			foreach (var projDefault in defaults)
			{
				if (projDefault.Id == pid)
				{
					return true;	
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Builds a one-view project from the photo under a new GUID and saves it straight away.
	/// </summary>
	public Project AddProject(RoomPhoto source, bool makeCurrent = false)
	{
		var projId = ModelExtensions.NewGuid();
		
		Project retVal = new Project
		{
			Id = projId,
			Name = "New Project",
			Views = new List<RoomView>()
		};
		
		
		var viewId = ModelExtensions.NewGuid();
		RoomView view = new RoomView
		{
			CameraTransform = source.CameraTransform.Clone(),
			Photo = source,
			Surfaces = new List<Surface>(),
			Shadows = 0.1f
		};



		var capturedFov = source.CapturedFov ?? 0;

		// A CapturedFov outside 30 to 100, including an unset one read as 0, is replaced by the
		// view's own GetCameraFov(); a captured 60 is kept as is.
		if (capturedFov < 30 || capturedFov > 100) // make sure the fov is legit
		{
			capturedFov = view.GetCameraFov();
		}
		
		view.CameraFov = capturedFov;

		retVal.Views.Add(view);
		
		if (this.configDelegate != null)
		{
			// Runs before saving, so any changes the configurator makes are written to disk.
			this.configDelegate.ConfigureProject(retVal);
		}
		
		SaveProject(retVal);
		if (makeCurrent)
		{
			// Must come after SaveProject, since the setter accepts only cached projects; the
			// setter clears CurrentProjectIsNew, which is why it is set true again on the next
			// line.
			this.CurrentProject = retVal;
			CurrentProjectIsNew = true;
		}

		return retVal;
	}

	public void ForceCurrentProjectNew()
	{
		CurrentProjectIsNew = true;
	}
	
	/// <summary>
	/// Removes every project's resources and file, empties the cache and saves an empty id list.
	/// Defaults are not rebuilt here, and currentProjectId is left set, so CurrentProject then
	/// returns null.
	/// </summary>
	public void DeleteAll()
	{
		foreach (var item in InMemoryCache)
		{
			DeleteProjectResources(item.Value.CachedObject);
		}

		InMemoryCache.Clear();
		SaveKeys();
	}

	public bool Delete(string projectId)
	{
		if (InMemoryCache.ContainsKey(projectId))
		{
			DeleteProjectResources(InMemoryCache[projectId].CachedObject);

			InMemoryCache.Remove(projectId);
			
			// Rebuild any defaults that need rebuilding
			StartCoroutine(EnsureDefaults());

			return true;
		}

		return false;
	}

	void DeleteProjectResources(Project project)
	{
		project.DeleteResources();

		string filepath = PersistentPathForId(project.Id);
		File.Delete(filepath);
	}

	public void SaveProject(Project projectToSave = null)
	{
		if (projectToSave == null)
		{
			projectToSave = CurrentProject;
			if (projectToSave == null)
			{
				Debug.LogError("ProjectCache::SaveProject - no project specified and current project not set!");
				return;
			}
		}

		// TypeNameHandling.All writes .NET type names into the JSON; both loaders read with the
		// same setting so those types come back.
		JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
		{
			TypeNameHandling = TypeNameHandling.All
		};
        var projTestData = JsonConvert.SerializeObject(projectToSave, Formatting.Indented, jsonSerializerSettings);
		
		string filepath = PersistentPathForId(projectToSave.Id);
		
		// we want to rewrite the project each time, so create or truncate it, write it from the beginning and close it
		var fs = new FileStream(filepath, FileMode.Create, FileAccess.Write);
		var sw = new StreamWriter(fs);
		sw.Write(projTestData);
		sw.Close();
		fs.Close();
		
		if (InMemoryCache.ContainsKey(projectToSave.Id))
		{
			// An existing entry is replaced with a fresh timestamp. Only a new id changes the key
			// list, so SaveKeys runs only in that branch.
			InMemoryCache[projectToSave.Id] = new CacheEntry<Project>(projectToSave.Id, System.DateTime.UtcNow, projectToSave);
		}
		else
		{
			InMemoryCache.Add(projectToSave.Id, new CacheEntry<Project>(projectToSave.Id, System.DateTime.UtcNow, projectToSave));
			
			SaveKeys();
		} 
	}

	// Project files are <id>.json
	private string PersistentPathForId(string id)
	{
		return System.IO.Path.Combine(Application.persistentDataPath, id+".json");	
	}
	
	private string StreamingPathForId(string id)
	{
		return System.IO.Path.Combine(Application.streamingAssetsPath, id + ".json");	
	}
	
	// holds the list of project ids in playerprefs in case we need to delete later
	void SaveKeys()
	{
		// Overwrites the stored array with the cache's current keys, so removed ids drop out as
		// well.
		string[] keys = Keys.ToArray<string>();
		PlayerPrefsX.SetStringArray(PROJECT_IDS, keys);
	}

	/// <summary>
	/// Returns null when the file is missing or does not parse, because LoadProjectAtLocation
	/// catches every exception.
	/// </summary>
	public Project LoadProject(string projectId)
	{
		string filepath = PersistentPathForId(projectId);
		return LoadProjectAtLocation(filepath);
	}

	Project LoadProjectAtLocation(string fileLocation)
	{
		JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
		{
			TypeNameHandling = TypeNameHandling.All
		};
		
		string projectJSON = string.Empty;
		try
		{
			var fs = new FileStream(fileLocation, FileMode.Open, FileAccess.Read);
			var sr = new StreamReader(fs);
			projectJSON = sr.ReadToEnd();
			sr.Close();
			fs.Close();
			return JsonConvert.DeserializeObject<Project>(projectJSON, jsonSerializerSettings);
		}
		catch
		{
			return null;
		}
	}


	/// <summary>
	/// Coroutine that passes the deserialized project, or null when deserializing fails, to
	/// projectLoaded. WWW is used because streaming assets can sit inside a compressed package, as
	/// on Android, where file streams cannot open them.
	/// </summary>
	public IEnumerator LoadProjectFromStreamingAssets(string projectId, System.Action<Project> projectLoaded)
	{
		string fileLocation = StreamingPathForId(projectId);
		string projectJSON = string.Empty;
		
		// we are using the WWW class to assist us in opening a streaming asset
		WWW www = new WWW(fileLocation);
		yield return www;
		projectJSON = www.text;
		
		JsonSerializerSettings serializerSettings = new JsonSerializerSettings
		{
			TypeNameHandling = TypeNameHandling.All
		};

		try
		{
			projectLoaded(JsonConvert.DeserializeObject<Project>(projectJSON, serializerSettings));
		}
		catch (System.Exception e)
		{
			Debug.LogWarning(">>>> Error deserializing project: " + e);
			projectLoaded(null);
		}
		yield break;
	}
	

	/// <summary>
	/// Reads the persistent file again and overwrites the cache entry for projectId with whatever
	/// LoadProject returned.
	/// </summary>
	public Project ReloadProject(string projectId)
	{
		Project project = LoadProject(projectId);
		InMemoryCache[projectId] = new CacheEntry<Project>(projectId, System.DateTime.UtcNow, project);
		return project;
	}

	private void ResetDefaultIdMarkerDictionaries()
	{
		// Called at the start of each EnsureDefaults run, so duplicate detection covers only the
		// defaults handled in that run.
		usedDefaultSurfaceIds = new Dictionary<string, string>();
		usedDefaultFileIds = new Dictionary<string, string>();
		usedDefaultPhotoIds = new Dictionary<string, string>();
		usedImageObjectIds = new Dictionary<string, string>();
	}

	// the idea here is not necessarily to remember all the dupes for erradication, but to simply map them and verify everything is OK
	// and identify any files that need to be changed.
	// for any subequent dupes, we should find them, remap and re-save the project file
	private Dictionary<string, string> usedDefaultSurfaceIds = new Dictionary<string, string>();
	/// <summary>
	/// Each marker dictionary maps an id to the project that first used it in the current run. The
	/// Mark methods return true for a null or first-seen id and false for a repeat, and they record
	/// only first-seen ids.
	/// </summary>
	private Dictionary<string, string> usedDefaultPhotoIds = new Dictionary<string, string>();
	private bool MarkPhotoIdUsed(string id, string projectId)
	{
		// We don't expect all projects to have photos, for instance Light Wood floors...
		if (id == null)
		{
			Debug.Log("Null photo id in project " + projectId + " this is ok");
			return true;
		}
		
		if (usedDefaultPhotoIds.ContainsKey(id))
		{
			return false;
		}
		
		usedDefaultPhotoIds.Add(id, projectId);
		
		return true;
	}

	private Dictionary<string, string> usedImageObjectIds = new Dictionary<string, string>();
	private bool MarkImageObjIdUsed(string id, string projectId)
	{
		if (id == null)
		{
			Debug.Log("Null image object id in project " + projectId + " this is ok");
			return true;
		}

		if (usedImageObjectIds.ContainsKey(id))
		{
			Debug.Log("Image Id: " + id + " is already used in project " +
			          this.usedImageObjectIds[id] + " Cannot use again in " + projectId);
			return false;
		}
		
		usedImageObjectIds.Add(id, projectId);

		return true;
	}
	
	private Dictionary<string, string> usedDefaultFileIds = new Dictionary<string, string>();
	private bool MarkFileIdUsed(string id, string projectId)
	{
		if (id == null)
		{
			Debug.Log("Null image file id in project " + projectId + " this is ok");
			return true;
		}

		if (usedDefaultFileIds.ContainsKey(id))
		{
			Debug.Log("Image Id: "+id+" is already used in project " + this.usedDefaultFileIds[id] + " Cannot use again in "+projectId);
			return false;
		}
		usedDefaultFileIds.Add(id, projectId);
		
		return true;

	}

	private bool MarkSurfaceIdUsed(string id, string projectId)
	{
		// We don't expect all projects to have surfaces
		if (id == null)
		{
			Debug.Log("Null surface id in project " + projectId + " this is ok");
			return true;
		}
		
		if (usedDefaultSurfaceIds.ContainsKey(id))
		{
			Debug.Log("Surface Id: "+id+" is already used in project " + this.usedDefaultSurfaceIds[id] + " Cannot use again in "+projectId);
			return false;
		}
		usedDefaultSurfaceIds.Add(id, projectId);
		
		return true;

	}
}
