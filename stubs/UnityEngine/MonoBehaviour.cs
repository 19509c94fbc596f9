// Part of a plain stand-in for the Unity engine: MonoBehaviour with its messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started, registered;

        internal override void OnAwake()
        {
            if (!registered) { registered = true; Engine.behaviours.Add(this); }
            Engine.Send(this, "Awake");
        }
        internal override void OnEnabled() => Engine.Send(this, "OnEnable");
        internal override void OnDisabled() => Engine.Send(this, "OnDisable");
        internal override void Deactivate()
        {
            base.Deactivate();
            Engine.StopCoroutines(this);
        }
        internal override void OnDestroyed()
        {
            if (awoken) Engine.Send(this, "OnDestroy");
            Engine.StopCoroutines(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool stopped, done;
        internal object waiting;
        internal int lastFrame;
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < until;
    }
}
