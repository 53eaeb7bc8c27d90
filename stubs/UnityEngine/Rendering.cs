// Stand-in for Unity's rendering, animation and audio classes: plain records that keep what is set.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera")
            .SelectMany(go => go._components.OfType<Camera>())
            .FirstOrDefault(c => c.enabled);

        public RenderTexture targetTexture { get; set; }

        // An orthographic camera of Unity's default size: 10 units of view height on the whole screen,
        // the camera's position at the screen's centre.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float pixelsPerUnit = Screen.height / 10f;
            var offset = position - transform.position;
            return new Vector3(offset.x * pixelsPerUnit + Screen.width / 2f, offset.y * pixelsPerUnit + Screen.height / 2f, offset.z);
        }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored here, while Unity's RenderTexture keeps it as the bits of
        /// its depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Rect rect { get; private set; }

        /// <summary>
        /// Only the rect is kept; Unity's sprite also keeps its texture and pivot, which this stub
        /// drops.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { rect = rect };
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id))
            {
                id = _ids.Count + 1;
                _ids[name] = id;
            }
            return id;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();

        /// <summary>
        /// The shader is ignored here, unlike Unity's Material, which keeps the shader it is given.
        /// </summary>
        public Material(Shader shader)
        {
        }

        public void SetFloat(int nameID, float value) => _values[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => _values.TryGetValue(nameID, out var v) && v is float f ? f : 0;
        public void SetVector(int nameID, Vector4 value) => _values[nameID] = value;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => _values[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => _values.TryGetValue(nameID, out var v) ? v as Texture : null;
    }

    public class Renderer : Component
    {
        private Material _material;

        public bool enabled { get; set; } = true;

        // Never null, as a renderer always has a material.
        public Material material
        {
            get => _material ??= new Material((Shader)null);
            set => _material = value;
        }

        /// <summary>
        /// This always gives default, zero-sized bounds, unlike Unity, which gives the renderer's
        /// world-space bounds.
        /// </summary>
        public Bounds bounds { get; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public struct AnimatorStateInfo
    {
        internal string _name;

        public bool IsName(string name) => _name == name;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _parameters = new Dictionary<string, bool>();
        private AnimatorStateInfo _state;

        public void Play(string stateName) => _state = new AnimatorStateInfo { _name = stateName };

        /// <summary>
        /// The layer index is ignored: every layer gives the state last passed to Play.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _state;

        // The playback time is not modelled.
        [System.Obsolete("ForceStateNormalizedTime is deprecated. Please use Play or CrossFade instead.")]
        public void ForceStateNormalizedTime(float normalizedTime)
        {
        }

        public void SetBool(string name, bool value) => _parameters[name] = value;
        public bool GetBool(string name) => _parameters.TryGetValue(name, out bool v) && v;
    }

    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { _name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        private bool _playing;
        private float _startTime;

        // Playing until stopped, or until the clip's length has passed when not looping.
        public bool isPlaying => _playing && clip != null && (loop || Time.unscaledTime < _startTime + clip.length);

        public void Play()
        {
            _playing = true;
            _startTime = Time.unscaledTime;
        }

        public void Stop() => _playing = false;
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    public class Canvas : Behaviour
    {
    }
}
