// Part of a plain stand-in for the Unity engine: GameObject, Component and the activation rules.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad, isAsset, destroying;
        bool active = true;

        /// <summary>
        /// Any string is accepted here; Unity throws when a tag is set that is not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is accepted here; Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            var t = new Transform { go = this };
            components.Add(t);
            if (!asset) all.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (typeof(RectTransform).IsAssignableFrom(type)) return EnsureRectTransform();
            if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(type) || typeof(Canvas).IsAssignableFrom(type)) EnsureRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (activeInHierarchy) c.Activate();
            return c;
        }

        internal RectTransform EnsureRectTransform()
        {
            if (transform is RectTransform r) return r;
            var old = transform;
            r = new RectTransform { go = this };
            r.CopyFrom(old);
            components[0] = r;
            old.destroyed = true;
            return r;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => c && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => c && c is T).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null && !(c is Object o && !o)) return c;
            }
            return default;
        }

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.children.ToArray())
                foreach (var g in child.gameObject.SelfAndDescendants(includeInactive)) yield return g;
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) PropagateActive(value);
        }

        internal void PropagateActive(bool nowActive)
        {
            foreach (var c in components.ToArray())
            {
                if (!c) continue;
                if (nowActive) c.Activate(); else c.Deactivate();
            }
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.activeSelf) child.gameObject.PropagateActive(nowActive);
        }

        internal void SetActiveRaw(bool value) => active = value;

        public bool CompareTag(string t) => tag == t;

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var path = name.TrimStart('/');
                int i = path.IndexOf('/');
                string rootName = i < 0 ? path : path.Substring(0, i);
                foreach (var g in all.ToArray())
                    if (g && g.transform.parent == null && g.name == rootName && g.activeInHierarchy)
                    {
                        if (i < 0) return g;
                        var t = g.transform.Find(path.Substring(i + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return all.FirstOrDefault(g => g && g.activeInHierarchy && g.name == name);
        }
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) => all.FirstOrDefault(g => g && g.activeInHierarchy && g.tag == tag);

        internal override void DestroyNow()
        {
            if (destroyed || destroying) return;
            destroying = true;
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
            if (activeInHierarchy)
                foreach (var c in components.ToArray()) if (c) c.Deactivate();
            foreach (var c in components.Skip(1).ToArray()) if (c) c.DestroyNow();
            transform.SetParentRaw(null);
            transform.destroyed = destroyed = true;
            all.Remove(this);
        }

        /// <summary>Deep copy of this tree; references inside it point at the copies.</summary>
        internal GameObject CloneTree()
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyObjects(map);
            foreach (var pair in map)
                if (pair.Key is Component src && !(src is Transform)) ((Component)pair.Value).CopyFieldsFrom(src, map);
            if (copy.activeInHierarchy) copy.ActivateTree();
            return copy;
        }

        GameObject CopyObjects(Dictionary<Object, Object> map)
        {
            var g = new GameObject(name, true) { tag = tag, layer = layer, active = active };
            map[this] = g;
            if (transform is RectTransform) g.EnsureRectTransform();
            g.transform.CopyFrom(transform);
            map[transform] = g.transform;
            foreach (var c in components.Skip(1))
            {
                if (!c) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = g;
                g.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in transform.children)
            {
                var cc = child.gameObject.CopyObjects(map);
                cc.transform.SetParentRaw(g.transform);
            }
            g.isAsset = false;
            all.Add(g);
            return g;
        }

        void ActivateTree()
        {
            foreach (var c in components.ToArray()) if (c) c.Activate();
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.activeSelf) child.gameObject.ActivateTree();
        }

        /// <summary>Brings a tree built as an asset (a loaded view) into the scene, unawakened.</summary>
        internal void MarkAsset()
        {
            isAsset = true;
            all.Remove(this);
            foreach (var child in transform.children) child.gameObject.MarkAsset();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set { if (go != null) go.name = value; } }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        internal virtual void Activate() { }
        internal virtual void Deactivate() { }
        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform destroys its whole GameObject here; Unity refuses to destroy
            // a Transform and logs an error instead.
            if (this is Transform && go != null && !go.destroyed && !go.destroying) { go.DestroyNow(); return; }
            if (go != null && go.activeInHierarchy) Deactivate();
            OnDestroyed();
            destroyed = true;
            go?.components.Remove(this);
        }
        internal virtual void OnDestroyed() { }

        /// <summary>What Instantiate copies: the fields Unity serializes, with references into the copied tree remapped.</summary>
        internal void CopyFieldsFrom(Component src, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                CopyFields(t, src, this, map, 0);
        }

        static readonly object Skip = new object();
        const System.Reflection.BindingFlags Fields = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;

        static void CopyFields(Type t, object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            bool engineType = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
            foreach (var f in t.GetFields(Fields))
            {
                if (f.IsInitOnly || f.IsNotSerialized) continue;
                // Non-public fields of non-engine types are always skipped, even when marked
                // [SerializeField]; Unity's Instantiate copies such fields.
                if (!f.IsPublic && !engineType) continue;
                var v = CopyValue(f.GetValue(src), map, depth);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v is Type) return v;
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || type.IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Delegate || depth > 8) return Skip;
            if (v is Events.UnityEventBase ue) return ue.CopyFor(map);
            if (v is Array a && a.Rank == 1)
            {
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), map, depth + 1); if (e != Skip) na.SetValue(e, i); }
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (var e in (System.Collections.IList)v) { var c = CopyValue(e, map, depth + 1); nl.Add(c == Skip ? null : c); }
                return nl;
            }
            if (type.IsGenericType || !type.IsSerializable || type.IsAbstract) return Skip;
            var copy = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (var bt = type; bt != null && bt != typeof(object); bt = bt.BaseType) CopyFields(bt, v, copy, map, depth + 1);
            return copy;
        }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        [NonSerialized] internal bool awoken, enabledCalled;
        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (go == null || !go.activeInHierarchy || destroyed) return;
                if (value) { if (!awoken) Activate(); else CallEnable(); }
                else CallDisable();
            }
        }
        public bool isActiveAndEnabled => enabledValue && go != null && go.activeInHierarchy && !destroyed;

        internal override void Activate()
        {
            if (!awoken) { awoken = true; OnAwake(); }
            if (enabledValue && !destroyed && go.activeInHierarchy) CallEnable();
        }
        internal override void Deactivate() { if (awoken && enabledValue) CallDisable(); }
        void CallEnable() { if (enabledCalled) return; enabledCalled = true; OnEnabled(); }
        void CallDisable() { if (!enabledCalled) return; enabledCalled = false; OnDisabled(); }
        internal virtual void OnAwake() { }
        internal virtual void OnEnabled() { }
        internal virtual void OnDisabled() { }
    }

    /// <summary>
    /// AddComponent here never reads this attribute, so a second component of the same type is
    /// added; Unity refuses it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DisallowMultipleComponent : Attribute { }
}
