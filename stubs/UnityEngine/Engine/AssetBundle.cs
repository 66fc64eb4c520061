// Stand-in for UnityEngine.AssetBundle: a blank placeholder holding one asset named after the bundle's
// file; loading it gives a blank GameObject prefab of that name (the models themselves are not available).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        readonly string assetName;
        readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();

        internal AssetBundle(string url)
        {
            string path = url;
            int query = path.IndexOfAny(new[] { '?', '#' });
            if (query >= 0)
                path = path.Substring(0, query);
            assetName = Path.GetFileNameWithoutExtension(path.TrimEnd('/')).ToLowerInvariant();
            name = assetName;
        }

        public string[] GetAllAssetNames() => new[] { assetName };

        public T LoadAsset<T>(string name) where T : Object
        {
            // Other asset types give null here, even where Unity would load an asset of that type
            // from the bundle.
            if (typeof(T) != typeof(GameObject) && typeof(T) != typeof(Object))
                return null;
            GameObject asset;
            // Any name gets a blank prefab here, while Unity returns null for a name the bundle
            // does not contain.
            if (!loaded.TryGetValue(name, out asset) || asset == null)
            {
                asset = new GameObject(name);
                PlayerLoop.MakePrefab(asset);
                loaded[name] = asset;
            }
            return asset as T;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (GameObject asset in loaded.Values)
                {
                    if (asset != null)
                        Destroy(asset);
                }
            }
            loaded.Clear();
        }
    }
}
