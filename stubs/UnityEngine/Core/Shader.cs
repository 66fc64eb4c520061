// Stand-in for UnityEngine.Shader: a named shader (no rendering).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        Shader() { }

        public static Shader Find(string name)
        {
            lock (s_Shaders)
            {
                // This stub makes a shader for any name, where Unity's Find returns null for an
                // unknown one.
                if (!s_Shaders.TryGetValue(name, out Shader shader) || !shader)
                {
                    shader = new Shader();
                    shader.name = name;
                    s_Shaders[name] = shader;
                }
                return shader;
            }
        }
    }
}
