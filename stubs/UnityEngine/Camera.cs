// Stand-in for Unity's Camera (no renderer: Render only clears its target texture).
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField]
        private RenderTexture _targetTexture;

        public static Camera main =>
            FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        public RenderTexture targetTexture
        {
            get => _targetTexture;
            set => _targetTexture = value;
        }

        // Nothing is drawn; the target ends up transparent black, so reading it back gives a blank image.
        public void Render()
        {
            if (_targetTexture == null)
            {
                return;
            }
            _targetTexture.created = true;
            Array.Clear(_targetTexture.pixels);
        }

        public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position, transform.forward);
    }
}
