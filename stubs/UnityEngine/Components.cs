// Stand-in for the Unity engine: animators, cameras, renderers, sound and particles. Nothing is
// drawn or heard; what a run must see is kept in plain fields.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash;
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // Plays the states that the host set up with Host.State, as a controller asset would hold them.
    // A state the host did not set up is entered as a plain one.
    public class Animator : Behaviour
    {
        internal class State
        {
            internal float length;
            internal int next;
            internal StateMachineBehaviour[] behaviours;
        }

        internal Dictionary<int, State> states = new Dictionary<int, State>();
        int current;
        float stateTime;
        [NonSerialized] public List<string> triggers = new List<string>(); // every SetTrigger, for the host to read

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        // As in Unity, playing the current state again lets it go on.
        public void Play(int stateNameHash)
        {
            if (stateNameHash == current) return;
            if (states.TryGetValue(current, out State old))
                foreach (var b in old.behaviours) b.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0);
            current = stateNameHash;
            stateTime = 0;
            if (states.TryGetValue(current, out State state))
                foreach (var b in state.behaviours) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
        }

        public void SetTrigger(string name) => triggers.Add(name);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { fullPathHash = current };

        // A state that has run its length goes on to its next state.
        internal void Advance(float deltaTime)
        {
            stateTime += deltaTime;
            if (states.TryGetValue(current, out State state) && state.next != 0 && stateTime >= state.length) Play(state.next);
        }
    }

    public class Texture : Object { }

    public class RenderTexture : Texture { }

    public class Material : Object
    {
        public Texture mainTexture;

        public Material() { }
        internal Material(Material source) { mainTexture = source.mainTexture; }

        public void SetTexture(string name, Texture value)
        {
            if (name == "_MainTex") mainTexture = value;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material shared;
        [NonSerialized] bool own;

        // As in Unity, the first read gives this renderer its own copy of a shared material.
        public Material material
        {
            get
            {
                if (!own && shared != null) shared = new Material(shared);
                own = true;
                return shared;
            }
            set { shared = value; own = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component { }

    public class SpriteRenderer : Renderer
    {
        public bool flipX;
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] points = new Vector3[2]; // the line's points, for the host to read

        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, value);
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying = true;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    // A perspective camera looking along +z with a 60 degree field of view over the host's screen.
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;

        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        Vector3 Through(Vector3 screen, float depth)
        {
            float perPixel = MathF.Tan(MathF.PI / 6) / (Host.screenHeight / 2) * depth;
            return new Vector3((screen.x - Host.screenWidth / 2) * perPixel, (screen.y - Host.screenHeight / 2) * perPixel, depth);
        }

        public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position, Through(pos, 1));

        // pos.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + Through(position, position.z);
    }

    public class AudioResource : Object { }

    public class AudioClip : AudioResource { }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public AudioResource resource;
        [NonSerialized] public List<AudioResource> played = new List<AudioResource>(); // every sound started, for the host to read

        public void PlayOneShot(AudioClip clip) => played.Add(clip);

        public void Play() => played.Add(resource);

        public void Stop() { }
    }
}
