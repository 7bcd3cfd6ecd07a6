// Stand-in for Unity's Renderer, MeshRenderer, SpriteRenderer and Sprite (material slots; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        private Material[] _materials = new Material[0];
        [SerializeField]
        private bool _enabled = true;
        // The copies this renderer made itself; not serialized, so a clone makes its own again.
        private List<Material> _own = new List<Material>();

        public bool enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set => _materials = (Material[])value.Clone();
        }

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set
            {
                if (_materials.Length == 0)
                {
                    _materials = new Material[1];
                }
                _materials[0] = value;
            }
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

        public Material material
        {
            get
            {
                Material[] all = materials;
                return all.Length > 0 ? all[0] : null;
            }
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField]
        private Sprite _sprite;

        public Sprite sprite
        {
            get => _sprite;
            set => _sprite = value;
        }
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
