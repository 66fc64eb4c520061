// Stand-in for UnityEngine.ProceduralMaterial (Substance): input values kept as plain state; no
// substance graph, so a property exists once it has been set and no textures are generated; a camera
// draws the material with its input texture.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ProceduralMaterial : Material
    {
        Dictionary<string, object> inputs = new Dictionary<string, object>();

        ProceduralMaterial()
        {
        }

        // HOST: Unity creates these only from Substance assets.
        public ProceduralMaterial(Shader shader) : base(shader)
        {
        }

        internal override Object CloneObject()
        {
            ProceduralMaterial copy = (ProceduralMaterial)base.CloneObject();
            copy.inputs = new Dictionary<string, object>(inputs);
            return copy;
        }

        // What a camera draws the material with: the texture given as its "input".
        internal Texture2D InputTexture => inputs.TryGetValue("input", out object texture) ? texture as Texture2D : null;

        public bool HasProceduralProperty(string inputName) => inputs.ContainsKey(inputName);

        public void SetProceduralFloat(string inputName, float inputValue) => inputs[inputName] = inputValue;

        public void SetProceduralBoolean(string inputName, bool inputValue) => inputs[inputName] = inputValue;

        public void SetProceduralColor(string inputName, Color inputValue) => inputs[inputName] = inputValue;

        public void SetProceduralVector(string inputName, Vector4 inputValue) => inputs[inputName] = inputValue;

        public void SetProceduralTexture(string inputName, Texture2D inputValue) => inputs[inputName] = inputValue;

        public Texture[] GetGeneratedTextures() => new Texture[0];

        public void RebuildTexturesImmediately()
        {
        }
    }
}
