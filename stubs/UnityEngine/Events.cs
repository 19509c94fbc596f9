// Part of a plain stand-in for the Unity engine: UnityEvent and UnityAction.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners added in code, and persistent calls (a method by name on an object) that a view sets.</summary>
    public abstract class UnityEventBase
    {
        internal readonly List<(Object target, string method, object arg)> persistent = new List<(Object, string, object)>();
        public void AddPersistent(Object target, string method, object arg = null) => persistent.Add((target, method, arg));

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
        /// <summary>
        /// Only adding is offered; Unity's UnityEvent also has RemoveListener and
        /// RemoveAllListeners.
        /// </summary>
        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() { InvokePersistent(null); calls?.Invoke(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        event UnityAction<T0> calls;
        public void AddListener(UnityAction<T0> call) => calls += call;
        public void Invoke(T0 arg0) { InvokePersistent(arg0); calls?.Invoke(arg0); }
    }
}
