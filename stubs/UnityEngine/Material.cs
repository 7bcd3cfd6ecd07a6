// Stand-in for Unity's Shader and Material (named property tables and keywords; no shader is run).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly List<string> idNames = new List<string>();

        private Shader()
        {
        }

        /// <summary>
        /// Always gives a new shader, even for a name no shader has; Unity's Find returns null
        /// then.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
            {
                ids[name] = id = idNames.Count;
                idNames.Add(name);
            }
            return id;
        }

        internal static string NameOf(int id) => idNames[id];
    }

    public class Material : Object
    {
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        // Colours are kept as vectors, as Unity keeps them.
        private Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private List<string> keywords = new List<string>();
        private List<string> declared = new List<string> { "_MainTex", "_Color" };

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            textures = new Dictionary<string, Texture>(source.textures);
            keywords = new List<string>(source.keywords);
            declared = new List<string>(source.declared);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public string[] shaderKeywords
        {
            get => keywords.ToArray();
            set => keywords = new List<string>(value);
        }

        // Stand-in only: the host names the properties the material's shader has.
        public void DeclareProperty(string name)
        {
            if (!declared.Contains(name))
            {
                declared.Add(name);
            }
        }

        /// <summary>
        /// True for any property once it has been set, or once it is named through DeclareProperty;
        /// in Unity the answer depends on the material's shader alone.
        /// </summary>
        public bool HasProperty(string name) =>
            declared.Contains(name) || floats.ContainsKey(name) || vectors.ContainsKey(name) || textures.ContainsKey(name);

        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0f;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetFloat(int nameID, float value) => SetFloat(Shader.NameOf(nameID), value);

        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public void SetTexture(int nameID, Texture value) => SetTexture(Shader.NameOf(nameID), value);

        public Color GetColor(string name)
        {
            Vector4 v = GetVector(name);
            return new Color(v.x, v.y, v.z, v.w);
        }

        public void SetColor(string name, Color value) => vectors[name] = value;

        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out Vector4 v) ? v : default;
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public void SetVector(int nameID, Vector4 value) => SetVector(Shader.NameOf(nameID), value);

        public void EnableKeyword(string keyword)
        {
            if (!keywords.Contains(keyword))
            {
                keywords.Add(keyword);
            }
        }

        public void DisableKeyword(string keyword) => keywords.Remove(keyword);

        protected internal override Object CloneObject() => new Material(this);
    }
}
