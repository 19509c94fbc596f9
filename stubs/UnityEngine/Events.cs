// Part of a plain stand-in for the Unity engine: UnityEvent and UnityAction.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>Listeners added in code, and persistent calls (a method by name on an object) that a view sets.</summary>
    public abstract class UnityEventBase
    {
        internal readonly List<(Object target, string method, object arg)> persistent = new List<(Object, string, object)>();
        public void AddPersistent(Object target, string method, object arg = null) => persistent.Add((target, method, arg));
        public int GetPersistentEventCount() => persistent.Count;
        public void RemoveAllListeners() => ClearRuntime();
        protected abstract void ClearRuntime();

        protected void InvokePersistent(object arg)
        {
            foreach (var (target, method, parg) in persistent.ToArray())
            {
                if (!target) continue;
                var m = Engine.FindMethod(target.GetType(), method);
                if (m == null) throw new MissingMethodException(target.GetType().Name, method);
                m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { parg ?? arg });
            }
        }

        internal UnityEventBase CopyFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var (t, m, a) in persistent) copy.persistent.Add((t != null && map.TryGetValue(t, out var mt) ? mt : t, m, a));
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        event UnityAction calls;
        public void AddListener(UnityAction call) => calls += call;
        public void RemoveListener(UnityAction call) => calls -= call;
        protected override void ClearRuntime() => calls = null;
        public void Invoke() { InvokePersistent(null); calls?.Invoke(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        event UnityAction<T0> calls;
        public void AddListener(UnityAction<T0> call) => calls += call;
        public void RemoveListener(UnityAction<T0> call) => calls -= call;
        protected override void ClearRuntime() => calls = null;
        public void Invoke(T0 arg0) { InvokePersistent(arg0); calls?.Invoke(arg0); }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        event UnityAction<T0, T1> calls;
        public void AddListener(UnityAction<T0, T1> call) => calls += call;
        public void RemoveListener(UnityAction<T0, T1> call) => calls -= call;
        protected override void ClearRuntime() => calls = null;
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0); calls?.Invoke(arg0, arg1); }
    }
}
