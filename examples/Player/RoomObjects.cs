// The room-object prefabs of ProjectEditorSettings in their plainest form: the counters of
// CounterSettings (a unit box top with its base, and for the composite types their parts) and the
// furniture prefab (DefaultRoomObjectPrefab) whose model the AssetBundle stand-in fills with a blank.
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    public static class RoomObjects
    {
        /// <summary>
        /// A counter: a unit box on the Counter layer (the factory scales it to the counter's size in cm)
        /// with its base below it on the CounterBase layer; a composite counter carries its parts as
        /// children, beyond the top's ends (a rounded counter has one at each end), typed as sub-counters.
        /// </summary>
        public static GameObject BuildCounter<TCounter, TPart>(string name, int parts = 1) where TCounter : Counter where TPart : Counter
        {
            GameObject root = PlayerLoop.MakePrefab(new GameObject(name));
            TCounter counter = Part<TCounter>(root);
            CompositeCounter composite = counter as CompositeCounter;
            if (composite != null)
            {
                composite.SubCounters = new List<Counter>();
                for (int i = 0; i < parts; i++)
                {
                    GameObject partObject = new GameObject(typeof(TPart).Name + i);
                    partObject.transform.SetParent(root.transform, false);
                    partObject.transform.localPosition = new Vector3(i == 0 ? 1f : -1f, 0f, 0f);
                    composite.SubCounters.Add(Part<TPart>(partObject));
                    composite.SubCounters[i].Type = CounterConstants.CounterType.SUBCOUNTER;
                }
            }
            return root;
        }

        /// <summary>
        /// A furniture object: RoomObject with its dummy, a unit box on the Furniture layer that the object
        /// scales to the product's bounds and that stands for it until its model loads; a Rigidbody on the root makes a tap
        /// on the dummy hit the root, as the app looks for the RoomObject on the hit object.
        /// </summary>
        public static GameObject BuildFurniture()
        {
            GameObject root = PlayerLoop.MakePrefab(new GameObject("DefaultRoomObject"));
            root.layer = LayerMask.NameToLayer("Furniture");
            root.AddComponent<Rigidbody>();
            RoomObject roomObject = root.AddComponent<RoomObject>();
            roomObject.RoomObjectDummy = Box(root, "RoomObjectDummy", "Furniture");
            Placeholders.Fill(roomObject);
            return root;
        }

        private static T Part<T>(GameObject go) where T : Counter
        {
            go.layer = LayerMask.NameToLayer("Counter");
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            go.AddComponent<Collider>().size = Vector3.one;
            T counter = go.AddComponent<T>();
            GameObject counterBase = Box(go, "CounterBase", "CounterBase");
            counterBase.transform.localPosition = new Vector3(0f, -0.5f, 0f);
            counter.CounterBase = counterBase.transform;
            counter.RoomObjectDummy = Box(go, "RoomObjectDummy", "Counter");
            Placeholders.Fill(counter);
            return counter;
        }

        private static GameObject Box(GameObject parent, string name, string layer)
        {
            GameObject box = new GameObject(name);
            box.layer = LayerMask.NameToLayer(layer);
            box.transform.SetParent(parent.transform, false);
            box.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            box.AddComponent<Collider>().size = Vector3.one;
            return box;
        }
    }
}
