// Stand-in for UnityEngine's audio, camera, animation, physics, rendering and canvas components and assets: plain state, no output.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop, playOnAwake = true;
        bool playing;
        float startTime;
        // a clip that does not loop ends after its length (real time)
        public bool isPlaying => playing && clip != null && (loop || Time.unscaledTime - startTime < clip.length);
        public void Play() { playing = clip != null; startTime = Time.unscaledTime; }
        public void Stop() => playing = false;
        // the last clip played as a one-shot
        public AudioClip LastOneShot;
        public void PlayOneShot(AudioClip clip) => LastOneShot = clip;
    }

    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public DepthTextureMode depthTextureMode;
        // the first enabled camera tagged "MainCamera", else the first enabled camera
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (!c.isActiveAndEnabled) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }
    }

    public class Animator : Behaviour
    {
        // names of the bools set true (a list, so Instantiate copies it)
        public List<string> trueBools = new List<string>();
        public void SetBool(string name, bool value) { trueBools.Remove(name); if (value) trueBools.Add(name); }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Clear() { }
        internal float rateOverTimeMultiplier = 1f;
        public EmissionModule emission => new EmissionModule { ps = this };
        // a handle on its particle system, as in the engine: `var e = ps.emission; e.rateOverTimeMultiplier = x;`
        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public float rateOverTimeMultiplier { get => ps.rateOverTimeMultiplier; set => ps.rateOverTimeMultiplier = value; }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class Collider : Component { }
    public class BoxCollider : Collider { }

    public class Renderer : Component
    {
        public Material[] materials = new Material[1];
        public Material material
        {
            get => materials.Length > 0 ? materials[0] : null;
            set { if (materials.Length == 0) materials = new Material[1]; materials[0] = value; }
        }
    }
    public class MeshRenderer : Renderer { }

    public class Material : Object { }

    public class Sprite : Object { }
    public class Texture2D : Object { }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
