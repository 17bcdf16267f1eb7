// Stand-in for Unity's UnityEngine.GameObject: components, activation, hierarchy search, tags, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeSelfValue = true, asset, dontDestroy;
        string tagValue = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            _name = name;
            Attach(tr = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            EngineLoop.objects.Add(this);
            foreach (Type t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        internal bool Live { get { return !destroyed && !asset; } }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is kept here; Unity only accepts layers 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in the
        /// Tag Manager.
        /// </summary>
        public string tag { get { return tagValue; } set { tagValue = value; } }
        public bool CompareTag(string tag) { return tagValue == tag; }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy { get { return activeSelfValue && (tr.parentTr is null || tr.parentTr.go.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            foreach (Transform t in tr.SelfAndDescendants())
                foreach (Component c in t.go.components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        if (!t.go.activeInHierarchy) EngineLoop.StopCoroutines(mb, null);
                        EngineLoop.Refresh(mb);
                    }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(tr is RectTransform)) tr.ReplaceWith(new RectTransform());
                return tr;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            Serialization.InitFields(c);
            Attach(c);
            if (c is MonoBehaviour mb) EngineLoop.AddBehaviour(mb);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return tr.SelfAndDescendants().Where(t => includeInactive || t.go.activeInHierarchy).SelectMany(t => t.go.GetComponents(type)).ToArray();
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type) { return GetComponentsInParent(type, false).FirstOrDefault(); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            for (Transform t = tr; t is not null; t = t.parentTr)
                if (includeInactive || t.go.activeInHierarchy) list.AddRange(t.go.GetComponents(type));
            return list.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(new[] { this }, methodName, value, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            var list = new List<GameObject>();
            for (Transform t = tr; t is not null; t = t.parentTr) list.Add(t.go);
            Messages.Send(list, methodName, value, options);
        }

        static IEnumerable<GameObject> Active() { return EngineLoop.objects.Where(g => g.Live && g.activeInHierarchy).ToList(); }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject g in Active())
                    if (g.tr.parentTr is null && g._name == parts[0])
                    {
                        Transform t = parts.Length > 1 ? g.tr.Find(parts[1]) : g.tr;
                        if (t is not null && t.go.activeInHierarchy) return t.go;
                    }
                return null;
            }
            return Active().FirstOrDefault(g => g._name == name);
        }
        public static GameObject FindGameObjectWithTag(string tag) { return Active().FirstOrDefault(g => g.tagValue == tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Active().Where(g => g.tagValue == tag).ToArray(); }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
