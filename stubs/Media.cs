// Stand-in for the Unity engine's cameras, sound, UI and events (namespaces UnityEngine,
// UnityEngine.Audio, UnityEngine.UI, UnityEngine.Events). There is no screen or sound device here:
// cameras, textures, particles and sounds keep the values they are given and draw or play nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Component
    {
        public float fieldOfView = 60f;
        public int cullingMask = -1;

        public Ray ViewportPointToRay(Vector3 pos)
        {
            return new Ray(transform.position, through(pos));
        }

        /// <summary>
        /// <paramref name="position"/>.z is the distance in front of the camera.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return transform.position + through(position) * position.z;
        }

        /// <summary>
        /// The way through a point of a square view, one unit forward.
        /// </summary>
        Vector3 through(Vector3 viewport)
        {
            float _height = 2f * MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return transform.forward + transform.right * ((viewport.x - 0.5f) * _height) + transform.up * ((viewport.y - 0.5f) * _height);
        }
    }

    public class GUITexture : Component
    {
        public Color color;
    }

    public class ParticleSystem : Component
    {
        public void Play(bool withChildren) { }
    }

    /// <summary>
    /// Editor only: nothing is drawn.
    /// </summary>
    public static class Gizmos
    {
        public static Color color;

        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        /// <summary>
        /// The clip last given to PlayOneShot.
        /// </summary>
        public AudioClip lastPlayed { get; private set; }

        public void PlayOneShot(AudioClip clip)
        {
            lastPlayed = clip;
        }

        public void Stop() { }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        /// <summary>
        /// The snapshot last transitioned to.
        /// </summary>
        public static AudioMixerSnapshot current { get; private set; }

        public void TransitionTo(float timeToReach)
        {
            current = this;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Button : Component
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction _listener in _listeners.ToArray()) Engine.call(() => _listener());
        }
    }
}
