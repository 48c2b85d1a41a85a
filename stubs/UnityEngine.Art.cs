// Stand-in for Unity's art and sound assets and their components: blank placeholders that keep
// the values given to them (materials, renderers, meshes, textures, text meshes, audio, particles,
// animation curves).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new();
        Shader() { }
        public static Shader Find(string name) { if (!known.TryGetValue(name, out Shader s) || !s) known[name] = s = new Shader { name = name }; return s; }
    }

    public class Material : Object
    {
        public Shader shader;
        Dictionary<string, Color> colors = new();
        Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; name = source.name; colors = new(source.colors); }
        // The "_Color" property.
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : name == "_Color" ? Color.white : Color.clear;
    }

    // As in Unity, reading material gives the renderer its own copy of the shared material the first
    // time; a material set through material is the renderer's own. Clones share it until they read it.
    public class Renderer : Component
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Material, Renderer> owner = new();
        public bool enabled = true;
        public Material sharedMaterial;
        public Material material
        {
            get
            {
                if (sharedMaterial != null && (!owner.TryGetValue(sharedMaterial, out Renderer r) || r != this))
                    owner.AddOrUpdate(sharedMaterial = new Material(sharedMaterial), this);
                return sharedMaterial;
            }
            set { sharedMaterial = value; if (value != null) owner.AddOrUpdate(value, this); }
        }
    }
    public class MeshRenderer : Renderer { }

    public sealed class Mesh : Object { }
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Texture : Object
    {
        internal int w, h;
        public virtual int width => w;
        public virtual int height => h;
    }
    public sealed class Texture2D : Texture
    {
        Color32[] px;
        // How many times Apply was called.
        public int applyCount;
        public Texture2D(int width, int height) { w = width; h = height; px = new Color32[w * h]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) px[y * w + x] = color; }
        public Color32[] GetPixels32() => (Color32[])px.Clone();
        // Copies the source rect of the active render texture (or the main camera's screen)
        // to (destX, destY); both hold their camera's background colour.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Color32 c = RenderTexture.active != null ? RenderTexture.active.content : Camera.main != null ? (Color32)Camera.main.backgroundColor : new Color32(0, 0, 0, 255);
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, c);
        }
        public void Apply() => applyCount++;
    }
    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active;
        internal Color32 content = new(0, 0, 0, 255);
        public int depth;
        public RenderTexture(int width, int height, int depth) { w = width; h = height; this.depth = depth; }
    }
    public sealed class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }
    public sealed class Font : Object
    {
        Font() { }
        public Font(string name) { this.name = name; }
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public sealed class AudioClip : Object
    {
        public float length;
        AudioClip() { }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    // Plays nothing; records every clip it was asked to play in played.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, playOnAwake = true;
        public List<AudioClip> played = new();
        [NoClone] bool playing;
        [NoClone] double startedAt;
        // True from Play until the clip's length has passed (in real time, scaled by pitch) or Stop; always while looping.
        public bool isPlaying => playing && clip != null && (loop || (Time.ut - startedAt) * Math.Abs(pitch) < clip.length);
        public void Play() { if (clip == null) return; played.Add(clip); playing = true; startedAt = Time.ut; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { if (clip != null) played.Add(clip); }
        public void Stop() => playing = false;
        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() => playing = false;
    }

    // Counts the particles asked for in emitted.
    public sealed class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public int emitted;
        public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color) => emitted++;
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time)); }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
    public class AudioMixerGroup : Object { }
}
