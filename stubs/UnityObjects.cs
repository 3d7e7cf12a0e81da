// Stand-in for Unity's object model (UnityEngine: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform, coroutines, inspector attributes). Unity is not here; EngineHost runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o == null);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Returns the bare name; Unity's ToString adds the type in parentheses after the name.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // A null original ends in a NullReferenceException here, whereas Unity throws an
            // ArgumentException saying the object to instantiate is null.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject clone = Cloner.Clone(source, parent);
            if (!EngineHost.building) clone.WakeIfActive();
            if (original is GameObject) return clone as T;
            return clone.GetComponent(original.GetType()) as T;
        }

        public static void Destroy(Object obj)
        {
            if (!(obj is null)) EngineHost.pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of the target's hierarchy even when a child object is passed; Unity
            // applies DontDestroyOnLoad only to root objects and logs a warning for others.
            go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object =>
            EngineHost.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        internal bool awoken;
        internal bool isPrefab;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            var t = new RectTransform();
            t.gameObject = this;
            components.Add(t);
            EngineHost.objects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components) AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && !destroyed && !isPrefab && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            bool isActive = activeInHierarchy;
            if (EngineHost.building || wasActive == isActive) return;
            if (isActive) WakeIfActive();
            else foreach (GameObject go in SelfAndDescendants()) go.Deactivated();
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                foreach (GameObject go in child.gameObject.SelfAndDescendants()) yield return go;
        }

        // Awake and OnEnable for every active behaviour below this object that has not had them yet.
        internal void WakeIfActive()
        {
            if (!activeInHierarchy) return;
            foreach (GameObject go in SelfAndDescendants().ToArray())
            {
                if (!go.activeInHierarchy) continue;
                go.awoken = true;
                foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray()) b.Activate();
            }
        }

        void Deactivated()
        {
            foreach (Behaviour b in components.OfType<Behaviour>().ToArray())
            {
                if (b.enabledValue && b.onEnableCalled) { b.onEnableCalled = false; b.SendMessageToThis("OnDisable"); }
                if (b is MonoBehaviour mb) mb.StopAllCoroutines();
            }
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (!EngineHost.building && activeInHierarchy && c is Behaviour b) b.Activate();
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        /// <summary>
        /// Passes true, so components on inactive objects can be returned; Unity's
        /// GetComponentInChildren without an argument skips inactive objects.
        /// </summary>
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(true).FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            SelfAndDescendants().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components.Where(c => c is T && !c.destroyed)).Cast<T>().ToArray();

        public void SendMessage(string method, object value = null)
        {
            // A message with no matching method is dropped silently; Unity's default SendMessage
            // option requires a receiver and logs an error when there is none.
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) b.SendMessageToThis(method, value);
        }

        public static GameObject FindGameObjectWithTag(string tag) =>
            EngineHost.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        // Sends a message by name (private methods included) to this component alone; an exception is logged.
        internal void SendMessageToThis(string method, object arg = null)
        {
            MethodInfo m = EngineHost.FindMessage(GetType(), method);
            if (m == null) return;
            try
            {
                m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        // Deep state copy for stand-in components whose fields are objects of their own.
        internal virtual void OnCloned() { }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        internal bool awakeCalled, onEnableCalled, startCalled;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (EngineHost.building || !gameObject.activeInHierarchy || !awakeCalled) return;
                if (value) { onEnableCalled = true; SendMessageToThis("OnEnable"); }
                else if (onEnableCalled) { onEnableCalled = false; SendMessageToThis("OnDisable"); }
            }
        }

        public bool isActiveAndEnabled => enabledValue && gameObject.activeInHierarchy;

        internal void Activate()
        {
            if (destroyed) return;
            if (!awakeCalled) { awakeCalled = true; SendMessageToThis("Awake"); }
            if (enabledValue && !onEnableCalled && gameObject.activeInHierarchy) { onEnableCalled = true; SendMessageToThis("OnEnable"); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + gameObject.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { routine = routine, owner = this };
            coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.Where(c => c.routine == routine).ToArray()) co.Stop();
        }

        public void StopCoroutine(Coroutine routine) => routine?.Stop();

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray()) co.Stop();
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal float waitLeft;
        internal bool atEndOfFrame, done;

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        // Runs the routine to its next yield and records what it waits for.
        internal void Step()
        {
            if (done) return;
            atEndOfFrame = false;
            waitLeft = 0;
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (done) return;
            if (!more) { Stop(); return; }
            object current = routine.Current;
            // Any other yielded value, including a Coroutine from a nested StartCoroutine, waits
            // only until the next step; Unity waits for a yielded Coroutine to finish.
            if (current is WaitForSeconds w) waitLeft = w.seconds;
            else if (current is WaitForEndOfFrame) atEndOfFrame = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentValue;
            set => SetParent(value, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
            // Only position and rotation are kept and localScale is left as it was; Unity's
            // SetParent with worldPositionStays also changes localScale so that the world scale
            // stays.
            if (worldPositionStays) { position = pos; rotation = rot; }
        }

        public Transform root => parentValue == null ? this : parentValue.root;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);

        public Vector3 position
        {
            get => parentValue == null ? localPosition : parentValue.TransformPoint(localPosition);
            set => localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
            set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
    }

    // Every object carries a RectTransform; anchoredPosition is the local position in the parent.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
        /// <summary>
        /// The height argument is dropped; Unity keeps it in the attribute's height field.
        /// HeaderAttribute likewise drops its header text, which Unity stores.
        /// </summary>
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    // Instantiate's copy: the hierarchy with its components; references inside it point at the copy.
    static class Cloner
    {
        internal static GameObject Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CopyTree(source, parent, map);
            clone.name += "(Clone)";
            foreach (Object o in map.Values)
                if (o is Component c && !(c is Transform)) Remap(c, map);
            return clone;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name)
            {
                tag = source.tag, layer = source.layer, activeSelfValue = source.activeSelfValue
            };
            map[source] = go;
            var t = (RectTransform)go.transform;
            var st = (RectTransform)source.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            t.sizeDelta = st.sizeDelta;
            if (parent != null) t.SetParent(parent, false);
            foreach (Component c in source.components.Skip(1))
            {
                if (c.destroyed) continue;
                Component copy = CopyComponent(c);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.children.ToArray()) CopyTree(child.gameObject, t, map);
            return go;
        }

        // Scripts keep their serialized (public or [SerializeField]) fields, as Unity does; stand-ins copy whole.
        static Component CopyComponent(Component c)
        {
            Type type = c.GetType();
            Component copy;
            if (type.Assembly == typeof(Cloner).Assembly)
            {
                copy = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
                if (copy is Behaviour b) { b.awakeCalled = b.onEnableCalled = b.startCalled = false; }
                if (copy is MonoBehaviour mb) typeof(MonoBehaviour).GetField("coroutines", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(mb, new List<Coroutine>());
                copy.OnCloned();
            }
            else
            {
                copy = (Component)Activator.CreateInstance(type);
                ((Behaviour)copy).enabledValue = ((Behaviour)c).enabledValue;
                // Only arrays get a new instance, and only a shallow one, so List fields and
                // serializable class instances stay shared with the original, while Unity's clone
                // gets its own copies; Remap below also rewrites Object references only in direct
                // fields and arrays, not inside lists as Unity does.
                foreach (FieldInfo f in Fields(type).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
                {
                    object value = f.GetValue(c);
                    f.SetValue(copy, value is Array a ? a.Clone() : value);
                }
            }
            return copy;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsLiteral) yield return f;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(c.GetType()))
            {
                object value = f.GetValue(c);
                if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                else if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                {
                    for (int i = 0; i < a.Length; i++)
                        if (a.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) a.SetValue(m, i);
                }
            }
        }
    }
}
