// Stand-in for UnityEngine.Material: material state (shader, colour, textures and their
// scale/offset, float properties); nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Shader m_Shader;
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> m_TextureScales = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> m_TextureOffsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        internal Material() { }

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        public Color color
        {
            // Without a _Color that has been set, this reads white whatever the shader; Unity
            // instead reads the colour the material took from its shader's default.
            get { return m_Colors.TryGetValue("_Color", out Color c) ? c : Color.white; }
            set { m_Colors["_Color"] = value; }
        }

        public Texture mainTexture
        {
            get { return m_Textures.TryGetValue("_MainTex", out Texture t) ? t : null; }
            set { m_Textures["_MainTex"] = value; }
        }

        public Vector2 mainTextureScale
        {
            get { return GetTextureScale("_MainTex"); }
            set { SetTextureScale("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public void SetTextureScale(string name, Vector2 value) => m_TextureScales[name] = value;
        public Vector2 GetTextureScale(string name) => m_TextureScales.TryGetValue(name, out Vector2 v) ? v : Vector2.one;
        public void SetTextureOffset(string name, Vector2 value) => m_TextureOffsets[name] = value;
        public Vector2 GetTextureOffset(string name) => m_TextureOffsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;

        public void SetFloat(string name, float value) => m_Floats[name] = value;
        /// <summary>
        /// A float that was never set reads 0 here; in Unity a material starts with its shader's
        /// declared default value for each property.
        /// </summary>
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float v) ? v : 0f;

        // True for a property that has been given a value (the stand-in has no shader property lists).
        public bool HasProperty(string name)
        {
            return m_Floats.ContainsKey(name) || m_Colors.ContainsKey(name) || m_Textures.ContainsKey(name)
                || m_TextureScales.ContainsKey(name) || m_TextureOffsets.ContainsKey(name);
        }

        static void CopyState(Material from, Material to)
        {
            to.m_Shader = from.m_Shader;
            foreach (KeyValuePair<string, Texture> p in from.m_Textures) to.m_Textures[p.Key] = p.Value;
            foreach (KeyValuePair<string, Vector2> p in from.m_TextureScales) to.m_TextureScales[p.Key] = p.Value;
            foreach (KeyValuePair<string, Vector2> p in from.m_TextureOffsets) to.m_TextureOffsets[p.Key] = p.Value;
            foreach (KeyValuePair<string, float> p in from.m_Floats) to.m_Floats[p.Key] = p.Value;
            foreach (KeyValuePair<string, Color> p in from.m_Colors) to.m_Colors[p.Key] = p.Value;
            to.name = from.name;
        }

        internal override Object CloneObject()
        {
            Material copy = (Material)Activator.CreateInstance(GetType(), true);
            CopyState(this, copy);
            return copy;
        }
    }
}
