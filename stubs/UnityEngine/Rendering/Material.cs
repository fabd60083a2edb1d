// Stand-in for UnityEngine.Material, MaterialPropertyBlock and Shader: they hold the values they are given
// (floats, ints, colours, vectors, textures, keywords); nothing is drawn. Property ids are stable per name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
            {
                id = ids.Count + 1;
                ids[name] = id;
            }
            return id;
        }

        /// <summary>
        /// Any name yields a shader, made on first lookup and cached; Unity's Shader.Find returns
        /// null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                found[name] = shader;
            }
            return shader;
        }

        /// <summary>
        /// Always the zero vector in this stub, and GetGlobalTexture below always gives null; Unity
        /// returns the global value last set for that name.
        /// </summary>
        public static Vector4 GetGlobalVector(string name)
        {
            return Vector4.zero;
        }

        public static Texture GetGlobalTexture(string name)
        {
            return null;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();
        private readonly List<string> keywords = new List<string>();
        private static readonly int colorId = Shader.PropertyToID("_Color");

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "Material";
        }

        public Material(Material source)
        {
            if (source != null)
            {
                CopyPropertiesFromMaterial(source);
                name = source.name;
            }
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor(colorId); }
            set { SetColor(colorId, value); }
        }

        public void CopyPropertiesFromMaterial(Material source)
        {
            shader = source.shader;
            values.Clear();
            foreach (KeyValuePair<int, object> pair in source.values)
            {
                values[pair.Key] = pair.Value;
            }
            keywords.Clear();
            keywords.AddRange(source.keywords);
        }

        /// <summary>
        /// True for every name here; Unity answers true only when the material's shader declares
        /// the property.
        /// </summary>
        public bool HasProperty(string name) => true;

        public void SetFloat(string name, float value) => values[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => values[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => values.TryGetValue(nameID, out object v) && v is float f ? f : v is int i ? i : 0f;
        public void SetInt(string name, int value) => values[Shader.PropertyToID(name)] = value;
        public void SetColor(string name, Color value) => values[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => values[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => values.TryGetValue(nameID, out object v) && v is Color c ? c : (nameID == colorId ? Color.white : default(Color));
        public void SetVector(string name, Vector4 value) => values[Shader.PropertyToID(name)] = value;
        public void SetTexture(string name, Texture value) => values[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => values[nameID] = value;
        public Texture GetTexture(int nameID) => values.TryGetValue(nameID, out object v) ? v as Texture : null;
        public void SetBuffer(string name, ComputeBuffer value) => values[Shader.PropertyToID(name)] = value;

        public void EnableKeyword(string keyword)
        {
            if (!keywords.Contains(keyword))
            {
                keywords.Add(keyword);
            }
        }

        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            values.Clear();
            if (other != null)
            {
                foreach (KeyValuePair<int, object> pair in other.values)
                {
                    values[pair.Key] = pair.Value;
                }
            }
        }

        public void SetFloat(int nameID, float value) => values[nameID] = value;
    }
}
