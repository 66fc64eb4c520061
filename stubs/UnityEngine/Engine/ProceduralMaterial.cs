// Stand-in for UnityEngine.ProceduralMaterial (Substance): input values kept as plain state; no
// substance graph, so a property exists once it has been set; a rebuild keeps a copy of the input
// texture as what it generated, which a camera draws the material with.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ProceduralMaterial : Material
    {
        Dictionary<string, object> inputs = new Dictionary<string, object>();
        Texture2D generated;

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
            copy.generated = generated;
            return copy;
        }

        // What a camera draws the material with: the "input" texture as it was at the last rebuild.
        internal Texture2D InputTexture => generated;

        public bool HasProceduralProperty(string inputName) => inputs.ContainsKey(inputName);

        public void SetProceduralFloat(string inputName, float inputValue) => inputs[inputName] = inputValue;

        public void SetProceduralBoolean(string inputName, bool inputValue) => inputs[inputName] = inputValue;

        public void SetProceduralColor(string inputName, Color inputValue) => inputs[inputName] = inputValue;

        public void SetProceduralVector(string inputName, Vector4 inputValue) => inputs[inputName] = inputValue;

        public void SetProceduralTexture(string inputName, Texture2D inputValue) => inputs[inputName] = inputValue;

        public Texture[] GetGeneratedTextures() => new Texture[0];

        public void RebuildTexturesImmediately()
        {
            generated = inputs.TryGetValue("input", out object texture) && texture is Texture2D input ? (Texture2D)input.CloneObject() : null;
        }
    }
}
