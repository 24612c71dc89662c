// Stand-in for the Unity engine (UnityEngine.dll): the object model. Not Unity's code; written from how the
// game's sources call it. Objects, components, game objects and transforms, with Unity's null semantics for
// destroyed objects, deferred Destroy and Instantiate as a deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }

        static bool IsNull(Object o) { return o is null || o.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            if (IsNull(x) || IsNull(y)) return IsNull(x) && IsNull(y);
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) PlayerLoop.ScheduleDestroy(obj, Time.time + t);
        }

        /// <summary>
        /// A null original ends in a NullReferenceException in this stub, because there is no check
        /// before the hierarchy is copied; Unity throws an ArgumentException for a null original.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Cloner.CloneHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            PlayerLoop.Awaken(copy);
            return (T)map[original];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Cloner.CloneHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            PlayerLoop.Awaken(copy);
            return (T)map[original];
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return PlayerLoop.Live.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).OfType<T>()
                .Where(x => !(x is Behaviour b) || b.enabled).ToArray();
        }
    }

    /// <summary>Copies a game object hierarchy as Unity's Instantiate does: serialized fields by value,
    /// references into the copied hierarchy pointing at the copies.</summary>
    static class Cloner
    {
        public static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = Build(source, null, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, pair.Value, map);
            return copy;
        }

        static GameObject Build(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, true);
            map[source] = copy;
            copy.layer = source.layer;
            copy.activeSelf = source.activeSelf;
            Transform t = copy.transform;
            map[source.transform] = t;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (parent != null) t.SetParentRaw(parent);
            foreach (Component comp in source.components)
            {
                if (comp is Transform) continue;
                Component c = (Component)Activator.CreateInstance(comp.GetType(), true);
                c.gameObject = copy;
                if (comp is Behaviour b) ((Behaviour)c).enabledRaw = b.enabled;
                copy.components.Add(c);
                map[comp] = c;
            }
            foreach (Transform child in source.transform.children.ToList())
                Build(child.gameObject, t, map);
            return copy;
        }

        /// <summary>
        /// As Unity's serializer leaves them, a serialized string, list or array is never null.
        /// </summary>
        public static void FillSerialized(object target)
        {
            for (Type type = target.GetType(); type != null && type != typeof(Object); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.GetValue(target) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(target, "");
                    else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                }
        }

        public static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) return false;
            return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type type = from.GetType(); type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        /// <summary>
        /// What a field Unity does not serialize starts as in the copy: a collection empty, any
        /// other value as it is.
        /// </summary>
        static object Fresh(object value)
        {
            if (value is IDictionary || (value is IList && !(value is Array)))
                return Activator.CreateInstance(value.GetType());
            return value;
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            // Reusing an earlier copy means two fields that shared one serializable object still
            // share one copy. Unity's serializer, without SerializeReference, writes each field as
            // its own separate copy.
            if (map.TryGetValue(value, out object done)) return done;
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map));
                return copy;
            }
            // A struct, or a class without [Serializable], is returned as the same value here.
            // References inside a struct still point into the original hierarchy, and the class
            // instance is shared with the original. Unity remaps references in serializable
            // structs and does not serialize a class without [Serializable] at all.
            if (type.IsValueType || type.GetCustomAttribute<SerializableAttribute>() == null) return value;
            object result = RuntimeHelpers.GetUninitializedObject(type);
            map[value] = result;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(result, IsSerialized(f) ? CopyValue(f.GetValue(value), map) : Fresh(f.GetValue(value)));
            return result;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        internal bool inScene;
        private bool _activeSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool live)
        {
            this.name = name;
            Transform t = new Transform();
            t.gameObject = this;
            components.Add(t);
            if (live) PlayerLoop.Register(this);
        }

        /// <summary>Stand-in only: makes a prefab, an asset outside the scene that gets no messages.</summary>
        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name, false) { isPrefab = true };
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public int layer { get; set; }

        public Scene scene { get { return isPrefab || !inScene ? default(Scene) : SceneManager.GetActiveScene(); } }

        public bool activeSelf { get { return _activeSelf; } internal set { _activeSelf = value; } }

        public bool activeInHierarchy
        {
            get { return _activeSelf && (transform._parent == null || transform._parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (isPrefab || !inScene) return;
            if (!wasActive && activeInHierarchy) PlayerLoop.Awaken(this);
            else if (wasActive && !activeInHierarchy) PlayerLoop.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
                if (GetComponent(req.m_Type) == null) AddComponent(req.m_Type);
            Component c = (Component)Activator.CreateInstance(type, true);
            Cloner.FillSerialized(c);
            c.gameObject = this;
            components.Add(c);
            if (!isPrefab && inScene && activeInHierarchy) PlayerLoop.Awaken(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            if (!go.activeInHierarchy) return;
            found.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in go.transform.children) Collect(child.gameObject, found);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T GetComponentInChildren<T>() { return gameObject.GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool enabledRaw = true;
        internal bool awakened;
        internal bool started;

        public bool enabled
        {
            get { return enabledRaw; }
            set
            {
                if (enabledRaw == value) return;
                enabledRaw = value;
                if (awakened && !destroyed && gameObject.activeInHierarchy)
                    PlayerLoop.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return enabledRaw && gameObject.activeInHierarchy; } }
    }

    public class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// This stub starts the coroutine and runs it to its first yield even when the game object
        /// is inactive. Unity refuses to start it in that case and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(this, routine);
            PlayerLoop.Step(co);
            if (!co.done) PlayerLoop.coroutines.Add(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine) { routine.done = true; }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform _parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 lossyScale
        {
            // Scales are multiplied axis by axis, ignoring any parent's rotation. This matches
            // Unity's lossyScale only when rotations keep the scaled axes aligned.
            get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, Vector3.up);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            SetParentRaw(parent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            if (parent != null && parent.gameObject.isPrefab) PlayerLoop.MakePrefab(gameObject);
            if (!gameObject.inScene) return;
            if (!wasActive && gameObject.activeInHierarchy) PlayerLoop.Awaken(gameObject);
            else if (wasActive && !gameObject.activeInHierarchy) PlayerLoop.Deactivate(gameObject);
        }

        internal void SetParentRaw(Transform parent)
        {
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
        }
    }
}
