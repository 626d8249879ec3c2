// A plain stand-in for the Unity engine, not the engine itself: only the members the plug-in
// calls, and the few a host needs to play the engine's part (set the clock, run a frame).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { HideAndDontSave = 61 }

    public class Object
    {
        public HideFlags hideFlags;

        /// <summary>Takes a component off its object, so it gets no more frames.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component c) c.gameObject.components.Remove(c);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component { }

    public class Rigidbody : Component { }

    public class Camera : Component { }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 forward = new Vector3(0f, 0f, 1f);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject() => transform = new Transform { gameObject = this };

        public bool activeInHierarchy = true;
        public Transform transform { get; }

        /// <summary>Adds a new component and calls its Awake, as the engine does.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Call(c, "Awake");
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return null;
        }

        /// <summary>Calls the named method on each component that has it, as the engine's
        /// frame does: through reflection, whether the method is public or not.</summary>
        public void SendMessage(string methodName)
        {
            // A copy, since a component may destroy itself while it runs.
            foreach (Component c in components.ToArray()) Call(c, methodName);
        }

        private static void Call(Component c, string methodName)
        {
            MethodInfo m = c.GetType().GetMethod(methodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            m?.Invoke(c, null);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        /// <summary>The angle between two directions in degrees, 0 where either has no length.</summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            float lengths = from.magnitude * to.magnitude;
            if (lengths < 1e-15f) return 0f;
            float cos = (from.x * to.x + from.y * to.y + from.z * to.z) / lengths;
            return MathF.Acos(Math.Clamp(cos, -1f, 1f)) * 180f / MathF.PI;
        }
    }

    /// <summary>The engine's clock: the host sets it each frame.</summary>
    public static class Time
    {
        public static float realtimeSinceStartup;
        public static float deltaTime;
    }

    public class AudioClip : Object
    {
        private float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        /// <summary>An empty clip of lengthSamples frames, each of channels samples.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                samples = lengthSamples, channels = channels, frequency = frequency,
                data = new float[lengthSamples * channels],
            };
        }

        /// <summary>Copies interleaved samples in from the frame offsetSamples on.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, data.Length);
            return true;
        }
    }

    public class AudioSource : Component
    {
        /// <summary>What the last PlayClipAtPoint was given: there is no sound device here.</summary>
        public static AudioClip LastClip;
        public static Vector3 LastPoint;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            LastClip = clip;
            LastPoint = position;
        }
    }
}

namespace Unity.Collections
{
    public enum Allocator { Temp }
}
