// Stand-in for Unity's Renderer, MeshRenderer, SpriteRenderer and Sprite (material slots; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        private Material[] _materials = new Material[0];
        // The copies this renderer made itself; not serialized, so a clone makes its own again.
        private List<Material> _own = new List<Material>();

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set => _materials = (Material[])value.Clone();
        }

        // As in Unity, each slot not yet holding this renderer's own copy gets one ("<name> (Instance)").
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _materials.Length; i++)
                {
                    Material m = _materials[i];
                    if (m != null && !_own.Contains(m))
                    {
                        _materials[i] = new Material(m) { name = m.name + " (Instance)" };
                        _own.Add(_materials[i]);
                    }
                }
                return (Material[])_materials.Clone();
            }
            set => sharedMaterials = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
    }

    public class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }
}
