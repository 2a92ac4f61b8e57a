// Stand-in for Unity's object model (not the engine's code): Object, GameObject, Component, MonoBehaviour,
// Transform and RectTransform, with Unity's null semantics for destroyed objects, deferred Destroy and an
// Instantiate that clones a whole hierarchy with its components and remaps references inside the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public class Object
    {
        static int nextID = 1;
        internal bool destroyed;
        readonly int instanceID = nextID++;
        string nameValue = "";
        public virtual string name { get { return nameValue; } set { nameValue = value; } }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object x, Object y)
        {
            if (IsNull(x) || IsNull(y)) return IsNull(x) && IsNull(y);
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        // As in Unity, an object converts to bool, which the first commit's overloads bind through
        public static implicit operator bool(Object exists) { return !IsNull(exists); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return instanceID; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject g in Engine.roots.ToArray())
            {
                // For T = GameObject only root objects are found, inactive ones included, whereas
                // Unity returns every active GameObject in the scene.
                if (g is T t) found.Add(t);
                foreach (Component c in g.GetComponentsInChildren<Component>())
                {
                    if (c is T x) found.Add(x);
                }
            }
            return found.ToArray();
        }

        // Destroy takes effect at the end of the frame, as in Unity.
        public static void Destroy(Object obj) { if ((object)obj != null) Engine.pendingDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) { if ((object)obj != null) obj.DestroyNow(); }

        internal virtual void DestroyNow() { destroyed = true; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Clone(original, parent, true, position, rotation);
        }

        static T Clone<T>(T original, Transform parent, bool world, Vector3 position, Quaternion rotation) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                T copy = (T)Create(original.GetType());
                // The copy is made with all = true, so private fields without [SerializeField]
                // come over too, and the name is not copied; Unity clones such an object through
                // serialization, carrying only serialized fields and naming it after the original
                // plus (Clone).
                CopyFields(original, copy, new Dictionary<object, object>(), true);
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject clone = CloneObject(go, map);
            clone.name = go.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, c.GetType().Assembly == typeof(Object).Assembly);
            }
            clone.transform.SetParent(parent, false);
            if (world)
            {
                clone.transform.position = position;
                clone.transform.rotation = rotation;
            }
            Engine.Register(clone);
            return original is GameObject ? (T)(object)clone : (T)map[original];
        }

        // Like Unity, a script needs no parameterless constructor: without one, no constructor runs.
        internal static object Create(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        static GameObject CloneObject(GameObject go, Dictionary<object, object> map)
        {
            GameObject clone = new GameObject(go.name, go.transform is RectTransform, false);
            clone.activeSelfValue = go.activeSelfValue;
            clone.tag = go.tag;
            map[go] = clone;
            go.transform.CopyTo(clone.transform);
            map[go.transform] = clone.transform;
            foreach (Component c in go.components)
            {
                if (c is Transform) continue;
                Component cc = (Component)Create(c.GetType());
                cc.gameObject = clone;
                clone.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in go.transform.children)
            {
                GameObject childClone = CloneObject(child.gameObject, map);
                childClone.transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        // Engine types copy all their state; game scripts copy their serialized fields (public or
        // [SerializeField]), as Unity does. References into the cloned hierarchy point at the clone.
        static void CopyFields(object from, object to, Dictionary<object, object> map, bool all)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Object) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    // For a game script this filter also drops Behaviour's private enabled flag,
                    // so a clone of a disabled script comes out enabled; Unity carries the enabled
                    // state over.
                    if (!all && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (t == typeof(MonoBehaviour)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
            (to as Component)?.OnCloned();
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object c) ? c : o;
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Any other reference, such as an instance of a [Serializable] class, is handed over
            // as is, so original and clone share one object; Unity gives the clone its own copy of
            // a serializable class.
            return value;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        internal virtual void OnCloned() { }

        /// <summary>
        /// Destroying a Transform here marks it destroyed and removes it from its object, whereas
        /// Unity refuses to destroy a Transform and logs an error.
        /// </summary>
        internal override void DestroyNow()
        {
            if (destroyed) return;
            destroyed = true;
            gameObject?.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool disabled;
        /// <summary>
        /// Only flips a flag; Unity also calls OnEnable or OnDisable on the script when this
        /// changes.
        /// </summary>
        public bool enabled { get { return !disabled; } set { disabled = !value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool registered, awoken, started;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isAsset;
        /// <summary>
        /// A plain field that accepts any string, unlike Unity, which throws when a tag is set that
        /// is not defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name) : this(name, false, true) { }
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, true)
        {
            foreach (Type t in components)
            {
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
            }
        }
        internal GameObject(string name, bool rect, bool register)
        {
            this.name = name;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (register) Engine.Register(this);
        }

        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelfValue) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            // Deactivating only clears the flag, while Unity also calls OnDisable on the object's
            // active scripts.
            activeSelfValue = value;
            if (value) Engine.AwakeAll(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Create(type);
            c.gameObject = this;
            components.Add(c);
            Engine.Register(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(transform, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeSelfValue) return;
            foreach (Component c in t.gameObject.components)
            {
                if (c is T x) list.Add(x);
            }
            foreach (Transform child in t.children.ToArray()) Collect(child, list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in components.ToArray()) c.destroyed = true;
            destroyed = true;
            transform.DetachFromParent();
            Engine.roots.Remove(this);
        }
    }

    public class Transform : Component
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionValue;
        Quaternion localRotationValue = Quaternion.identity;
        Vector3 localScaleValue = new Vector3(1, 1, 1);

        public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
        public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }
        public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }

        public Transform parent { get { return parentValue; } set { SetParent(value); } }
        public Transform root { get { return parentValue == null ? this : parentValue.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Vector3 position
        {
            get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
            set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
            set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }
        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScaleValue : Scale(parentValue.lossyScale, localScaleValue); }
        }
        public Vector3 right { get { return rotation * Vector3.right; } }

        static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPositionValue + localRotationValue * Scale(localScaleValue, p);
            return parentValue == null ? local : parentValue.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentValue == null ? p : parentValue.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotationValue) * (inParent - localPositionValue);
            return new Vector3(Div(v.x, localScaleValue.x), Div(v.y, localScaleValue.y), Div(v.z, localScaleValue.z));
        }

        public void Rotate(Vector3 eulers) { localRotationValue = localRotationValue * Quaternion.Euler(eulers); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            DetachFromParent();
            parentValue = p;
            if (p != null)
            {
                p.children.Add(this);
                Engine.roots.Remove(gameObject);
            }
            else if (!gameObject.isAsset && !gameObject.destroyed)
            {
                Engine.AddRoot(gameObject);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? new Vector3(1, 1, 1) : p.lossyScale;
                localScaleValue = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (p != null && gameObject.activeInHierarchy) Engine.AwakeAll(gameObject);
        }

        internal void DetachFromParent()
        {
            parentValue?.children.Remove(this);
            parentValue = null;
        }

        internal virtual void CopyTo(Transform t)
        {
            t.localPositionValue = localPositionValue;
            t.localRotationValue = localRotationValue;
            t.localScaleValue = localScaleValue;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// The size comes from sizeDelta alone; Unity adds the parent's size times (anchorMax -
        /// anchorMin), so the two agree only while both anchors sit at one point, as the defaults
        /// do.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

        internal override void CopyTo(Transform t)
        {
            base.CopyTo(t);
            RectTransform r = (RectTransform)t;
            r.sizeDelta = sizeDelta;
            r.pivot = pivot;
            r.anchorMin = anchorMin;
            r.anchorMax = anchorMax;
        }
    }
}
