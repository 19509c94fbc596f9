// Part of a plain stand-in for the Unity engine: the one frame loop that the host calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's entry: Step() runs one frame; Quit() ends the program as Unity would.</summary>
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(float at, Action action)> scheduled = new List<(float, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static float fixedAccumulator;

        /// <summary>Called once per fixed step after FixedUpdate (2D physics).</summary>
        public static event Action<float> PhysicsStep;

        public static void Step()
        {
            Time.BeginFrame();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                ForEachLive("FixedUpdate");
                try { PhysicsStep?.Invoke(Time.fixedDeltaTime); } catch (Exception e) { Debug.LogException(e); }
                Time.inFixedStep = false;
            }
            ForEachLive("Update");
            ResumeCoroutines(null);
            ForEachLive("LateUpdate");
            ResumeCoroutines(typeof(WaitForEndOfFrame));
            RunScheduled();
            FlushDestroy();
            Input.EndFrame();
        }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

        /// <summary>OnApplicationQuit on every live script, then OnDisable and OnDestroy as the program ends.</summary>
        public static void Quit()
        {
            foreach (var b in behaviours.ToArray()) if (b) Send(b, "OnApplicationQuit");
            foreach (var g in GameObject.all.ToArray()) if (g && g.transform.parent == null) g.DestroyNow();
            PlayerPrefs.Save();
        }

        /// <summary>Destroys every object and clears time, input and queues: a fresh start, for tests.</summary>
        public static void Reset()
        {
            foreach (var g in GameObject.all.ToArray()) if (g && g.transform.parent == null) g.DestroyNow();
            GameObject.all.Clear(); behaviours.Clear(); pendingDestroy.Clear(); coroutines.Clear(); scheduled.Clear();
            fixedAccumulator = 0;
            Time.ResetClock();
            Input.Clear();
        }

        internal static void Schedule(float delay, Action a) => scheduled.Add((Time.time + delay, a));

        static void RunScheduled()
        {
            foreach (var s in scheduled.ToArray())
                if (Time.time >= s.at) { scheduled.Remove(s); try { s.action(); } catch (Exception e) { Debug.LogException(e); } }
        }

        static void FlushDestroy()
        {
            var list = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (var o in list) if (o) o.DestroyNow();
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done || c.stopped);
        }

        static void RunStarts()
        {
            foreach (var b in behaviours.ToArray())
                if (!b.started && b.isActiveAndEnabled) { b.started = true; Send(b, "Start"); }
        }

        static void ForEachLive(string message)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (!b.isActiveAndEnabled) continue;
                if (!b.started) { b.started = true; Send(b, "Start"); if (!b.isActiveAndEnabled) continue; }
                Send(b, message);
            }
        }

        internal static MethodInfo FindMethod(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out var m)) return m;
            for (var bt = t; bt != null && m == null; bt = bt.BaseType)
                m = bt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(t, name)] = m;
        }

        /// <summary>Calls a message by name, as Unity does: private methods too; a failure is logged, not thrown.</summary>
        internal static void Send(MonoBehaviour target, string name, object arg = null)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return;
            try
            {
                var result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && name != "OnDisable" && name != "OnDestroy" && name != "OnApplicationQuit")
                    StartCoroutine(target, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            if (!owner.gameObject.activeInHierarchy) { Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!"); return c; }
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines) if (c.owner == owner) c.stopped = true;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e) { c.done = true; Debug.LogException(e); return; }
            var y = c.routine.Current;
            c.waiting = y;
            c.lastFrame = Time.frameCount;
            if (y is IEnumerator nested && !(y is CustomYieldInstruction)) c.waiting = StartCoroutine(c.owner, nested);
        }

        static bool Ready(Coroutine c, Type phase)
        {
            var y = c.waiting;
            switch (y)
            {
                case WaitForEndOfFrame _: return phase == typeof(WaitForEndOfFrame);
                default: if (phase != null) return false; break;
            }
            switch (y)
            {
                case null: return Time.frameCount > c.lastFrame;
                case Coroutine inner: return inner.done || inner.stopped;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case WWW www: return www.isDone;
                default: return Time.frameCount > c.lastFrame;
            }
        }

        static void ResumeCoroutines(Type phase)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.stopped) continue;
                if (!c.owner) { c.stopped = true; continue; }
                if (Ready(c, phase)) Advance(c);
            }
        }
    }
}
