// Stand-in for Unity's engine API (UnityEngine): Object, GameObject, Component, Behaviour and the Transform tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }

        // Unity's fake null: a destroyed object compares equal to null.
        internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        internal Object ShallowClone() { return (Object)MemberwiseClone(); }

        public static void Destroy(Object obj) { Engine.Destroy(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object marks its root here; Unity accepts only root objects and logs a
            // warning for others.
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }
        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is GameObject go) return (T)(Object)Engine.Instantiate(go, parent, out _);
            if (original is Component c)
            {
                Engine.Instantiate(c.gameObject, parent, out var map);
                return (T)map[c];
            }
            // Other objects are copied field by field and keep the same name; Unity serializes a
            // copy and adds "(Clone)" to its name.
            return (T)original.ShallowClone();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefabRoot, dontDestroy;
        bool active = true;
        readonly RectTransform rectTransform;

        /// <summary>
        /// Any tag string is accepted, where Unity rejects a tag that is not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get { return rectTransform; } }

        public GameObject(string name) : this(name, true) { }
        // Every transform is a RectTransform instance; it counts as one only once a UI component is added.
        internal GameObject(string name, bool addToScene)
        {
            this.name = name;
            rectTransform = new RectTransform { gameObject = this };
            components.Add(rectTransform);
            if (addToScene) Engine.AddRoot(this);
        }

        public bool activeSelf { get { return active; } }
        // Active flags up the chain, ignoring whether the root is in the scene (prefabs).
        internal bool ActiveChain
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.active) return false;
                return true;
            }
        }
        internal bool InScene { get { return !destroyed && !transform.root.gameObject.prefabRoot; } }
        public bool activeInHierarchy { get { return InScene && ActiveChain; } }

        public void SetActive(bool value)
        {
            // Only becoming active reaches the engine; deactivating calls nothing, where Unity
            // runs OnDisable.
            if (value == active) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Engine.OnActivated(this);
        }

        // Self first, then children depth-first; inactive subtrees are skipped unless includeInactive.
        internal IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !ActiveChain) yield break;
            var stack = new Stack<GameObject>();
            stack.Push(this);
            while (stack.Count > 0)
            {
                GameObject g = stack.Pop();
                yield return g;
                List<Transform> ch = g.transform.children;
                for (int i = ch.Count - 1; i >= 0; i--)
                    if (includeInactive || ch[i].gameObject.active) stack.Push(ch[i].gameObject);
            }
        }

        internal static bool Matches(Component c, Type t)
        {
            if (!t.IsInstanceOfType(c)) return false;
            return !(c is RectTransform r && !r.isRect && !t.IsAssignableFrom(typeof(Transform)));
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type t) { return components.FirstOrDefault(c => Matches(c, t)); }
        public T[] GetComponents<T>() { return components.Where(c => Matches(c, typeof(T))).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Descendants(includeInactive).SelectMany(g => g.components).Where(c => Matches(c, typeof(T))).Cast<T>().ToArray();
        }
        public T GetComponentInParent<T>()
        {
            // Inactive parents are searched too, while Unity's overload without includeInactive
            // skips components on inactive objects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                Component c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t))
            {
                if (t == typeof(RectTransform)) rectTransform.isRect = true;
                return rectTransform;
            }
            var c = (Component)Activator.CreateInstance(t, true);
            c.gameObject = this;
            components.Add(c);
            if (c.IsUI) rectTransform.isRect = true;
            Engine.OnComponentAdded(c);
            return c;
        }

        // Finds active objects only, by simple name.
        public static GameObject Find(string name)
        {
            // A name containing '/' is not treated as a path, unlike Unity's GameObject.Find.
            return Engine.SceneObjects(false).FirstOrDefault(g => g.name == name);
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.SceneObjects(false).Where(g => g.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        // UI components make their object's transform a RectTransform.
        internal virtual bool IsUI { get { return false; } }
        // Deep-copies engine-owned state after Instantiate (fields are already remapped).
        internal virtual void AfterClone() { }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag: changing it calls no OnEnable or OnDisable, as Unity would.
        /// </summary>
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 position
        {
            get { return parentT == null ? lp : parentT.TransformPoint(lp); }
            set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? lr : parentT.rotation * lr; }
            set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        // Product of the scales up the chain (rotation is ignored).
        public Vector3 lossyScale { get { return parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }

        public Transform parent { get { return parentT; } set { SetParent(value); } }
        public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public Transform GetChild(int index) { return children[index]; }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentT) if (t == p) return true; return false; }
        /// <summary>
        /// Enumerates a snapshot of the children, so reparenting during a loop does not change it;
        /// Unity's enumerator indexes the live list.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        // Direct children by name (also inactive ones); "a/b" paths walk down.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p != null && p.IsChildOf(this)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = gameObject.activeInHierarchy;
            if (parentT != null) parentT.children.Remove(this); else Engine.RemoveRoot(gameObject);
            parentT = p;
            if (p != null) p.children.Add(this); else Engine.AddRoot(gameObject);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(ws.x, ps.x, ls.x), Div(ws.y, ps.y, ls.y), Div(ws.z, ps.z, ls.z));
            }
            if (!was && gameObject.activeInHierarchy) Engine.OnActivated(gameObject);
        }
        static float Div(float a, float b, float fallback) { return b == 0 ? fallback : a / b; }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = lp + lr * Vector3.Scale(ls, p);
            return parentT == null ? q : parentT.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            if (parentT != null) w = parentT.InverseTransformPoint(w);
            Vector3 q = Quaternion.Inverse(lr) * (w - lp);
            return new Vector3(Div(q.x, ls.x, 0), Div(q.y, ls.y, 0), Div(q.z, ls.z, 0));
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) lr = lr * q;
            else rotation = q * rotation;
        }
        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + (relativeTo == Space.Self ? TransformDirection(translation) : translation);
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        internal void CopyFrom(Transform src)
        {
            lp = src.lp; lr = src.lr; ls = src.ls;
            if (this is RectTransform r && src is RectTransform s)
            {
                r.isRect = s.isRect; r.sizeDelta = s.sizeDelta; r.pivot = s.pivot;
                r.anchorMin = s.anchorMin; r.anchorMax = s.anchorMax;
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        internal bool isRect;
        internal RectTransform() { }

        /// <summary>
        /// A new RectTransform here is 100 by 30; Unity starts one at 100 by 100.
        /// </summary>
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 30);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        // The size comes from sizeDelta alone (anchors are not stretched).
        public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
    }
}
