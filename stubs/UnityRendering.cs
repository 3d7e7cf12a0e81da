// Stand-in for Unity's rendering and audio (UnityEngine: Renderer, SpriteRenderer, MeshRenderer, Sprite, Material,
// Camera, LineRenderer, ParticleSystem, AudioSource, AudioClip, CanvasGroup). Nothing is drawn or heard: art is a
// blank placeholder with a size, and a renderer entering or leaving an enabled camera's orthographic view sends
// OnBecameVisible / OnBecameInvisible to its object.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Vector2 size = Vector2.one;
        public Sprite(string name) { this.name = name; }
    }

    public class Material : Object
    {
        public Vector2 mainTextureScale = Vector2.one;
    }

    public class Renderer : Component
    {
        internal static readonly HashSet<Renderer> visible = new HashSet<Renderer>();
        internal bool enabledValue = true;
        public Vector2 size = Vector2.one;
        public Material material = new Material();

        public bool enabled { get => enabledValue; set => enabledValue = value; }
        public bool isVisible => visible.Contains(this);

        internal virtual Vector2 Size => size;

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Size.x * System.Math.Abs(s.x), Size.y * System.Math.Abs(s.y), 0));
            }
        }

        internal override void OnCloned() { material = new Material { mainTextureScale = material.mainTextureScale }; }

        internal static void UpdateVisibility()
        {
            Camera[] cameras = EngineHost.objects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Camera>()).Where(c => c.enabledValue).ToArray();
            foreach (Renderer r in EngineHost.objects.ToArray().Where(g => g.activeInHierarchy)
                         .SelectMany(g => g.components.OfType<Renderer>().ToArray()))
            {
                bool now = r.enabledValue && !r.destroyed && r.gameObject.activeInHierarchy && cameras.Any(c => c.ViewBounds.Intersects(r.bounds));
                if (now == visible.Contains(r)) continue;
                if (now) visible.Add(r); else visible.Remove(r);
                r.gameObject.SendMessage(now ? "OnBecameVisible" : "OnBecameInvisible");
            }
            visible.RemoveWhere(r => r.destroyed || !r.gameObject.activeInHierarchy);
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        internal override Vector2 Size => sprite != null ? sprite.size : size;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get => positions.Length;
            set => System.Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        internal override void OnCloned() { base.OnCloned(); positions = (Vector3[])positions.Clone(); }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public Matrix4x4 projectionMatrix;
        public float aspect => (float)Screen.width / Screen.height;
        /// <summary>
        /// Returns any Camera found, ignoring tags, unlike Unity, which returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
        /// <summary>
        /// Sets an all-zero matrix, unlike Unity, which restores the projection computed from the
        /// camera's settings.
        /// </summary>
        public void ResetProjectionMatrix() { projectionMatrix = new Matrix4x4(); }

        internal Bounds ViewBounds => new Bounds(transform.position, new Vector3(orthographicSize * 2 * aspect, orthographicSize * 2, 0));
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        internal float rate;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Clear() { }
        public EmissionModule emission => new EmissionModule { system = this };

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public MinMaxCurve rateOverTime
            {
                get => system.rate;
                set => system.rate = value.constant;
            }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public static implicit operator MinMaxCurve(float value) => new MinMaxCurve { constant = value };
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool isPlaying { get; private set; }
        public List<string> playedOneShots = new List<string>();

        /// <summary>
        /// isPlaying stays true until Stop, unlike Unity, where it turns false when a non-looping
        /// clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => playedOneShots.Add(clip?.name);

        internal override void OnCloned() { playedOneShots = new List<string>(); }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}
