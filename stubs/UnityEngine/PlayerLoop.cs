// Stand-in for the Unity engine's player loop, which the start calls a frame at a time: messages,
// coroutines, game time and the end-of-frame destruction of objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<Component> live = new List<Component>();
        internal static readonly List<Object> destroyed = new List<Object>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public Coroutine handle = new Coroutine();
            public float resumeAt;
            public int frame;
        }

        /// <summary>
        /// One frame: Start for the components that have not had it, FixedUpdate, Update, the
        /// coroutines that are due, then the objects destroyed during the frame.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            for (var i = 0; i < live.Count; i++)
            {
                if (live[i] is MonoBehaviour behaviour && behaviour.awoken && !behaviour.started && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    if (Send(behaviour, "Start") is IEnumerator routine)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
            // FixedUpdate runs exactly once a frame here, whatever the delta, and LateUpdate never
            // runs. Unity runs FixedUpdate once for each fixed step that has passed.
            foreach (var message in new[] { "FixedUpdate", "Update" })
            {
                foreach (var behaviour in live.OfType<MonoBehaviour>().ToList())
                {
                    if (behaviour.started && behaviour.isActiveAndEnabled)
                    {
                        Send(behaviour, message);
                    }
                }
            }
            foreach (var routine in routines.ToList())
            {
                var wait = routine.body.Current as Coroutine;
                // A coroutine stops here only when its owner is destroyed; Unity also stops it
                // when the owner's GameObject is deactivated.
                if (routine.owner.destroyed)
                {
                    routines.Remove(routine);
                }
                else if (routine.frame < Time.frameCount && Time.time >= routine.resumeAt && (wait == null || wait.done))
                {
                    Step(routine);
                }
            }
            foreach (var obj in destroyed.ToList())
            {
                if (obj is GameObject gameObject)
                {
                    gameObject.transform.parent = null;
                }
                obj.DestroyNow();
            }
            destroyed.Clear();
        }

        /// <summary>
        /// Destroys every object and starts game time again, as a new play session would.
        /// </summary>
        public static void Reset()
        {
            foreach (var component in live.ToList())
            {
                component.gameObject.DestroyNow();
            }
            routines.Clear();
            destroyed.Clear();
            Time.time = 0f;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
            return routine.handle;
        }

        private static void Step(Routine routine)
        {
            bool running;
            try
            {
                running = routine.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                running = false;
            }
            if (!running)
            {
                routine.handle.done = true;
                routines.Remove(routine);
                return;
            }
            routine.frame = Time.frameCount;
            routine.resumeAt = routine.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
        }

        /// <summary>
        /// Calls the message by name, whatever its access, and logs what it throws, as Unity does.
        /// </summary>
        internal static object Send(Component target, string message)
        {
            var key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                method = target.GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            try
            {
                return method?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }

    public sealed class Coroutine
    {
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static int frameCount { get; internal set; }
    }
}
