// Stand-in for UnityEngine (the Unity engine): GameObject — components, activation (activeSelf/activeInHierarchy
// with OnEnable/OnDisable), SendMessage, deep copy for Instantiate. There are no scenes: GetComponent<T>() adds
// a T when the object has none, so an object's parts come into being as code names them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        static readonly List<GameObject> roots = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        readonly Transform ownTransform;
        bool isActiveSelf = true;
        bool wasActive;          // activeInHierarchy as last told to the behaviours
        bool isTemplate;         // a prefab placeholder: outside the scene, never active in hierarchy
        string objectName;

        public int layer;

        // every live root object of the scene
        public static IEnumerable<GameObject> AllRoots { get { return roots.ToArray(); } }

        // an active object of that name (or root/child path) in the scene, null when there is none
        public static GameObject Find(string name)
        {
            foreach (GameObject root in roots.ToArray())
            {
                GameObject found = name.Contains("/") ? root.FindPath(name.TrimStart('/')) : root.FindNamed(name);
                if (found != null) return found;
            }
            return null;
        }

        GameObject FindNamed(string wanted)
        {
            if (!activeInHierarchy) return null;
            if (objectName == wanted) return this;
            foreach (Transform child in ownTransform.children)
            {
                GameObject found = child.engineOwner.FindNamed(wanted);
                if (found != null) return found;
            }
            return null;
        }

        GameObject FindPath(string path)
        {
            string[] parts = path.Split('/');
            if (parts[0] != objectName) return null;
            Transform current = ownTransform;
            for (int i = 1; i < parts.Length && current != null; i++)
            {
                current = current.children.Find(child => child.engineOwner.name == parts[i]);
            }
            return current != null && current.engineOwner.activeInHierarchy ? current.engineOwner : null;
        }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool template)
        {
            objectName = name;
            isTemplate = template;
            ownTransform = new Transform();
            ownTransform.engineOwner = this;
            components.Add(ownTransform);
            if (!template) roots.Add(this);
            RefreshActive();
        }

        public override string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public Transform transform { get { return ownTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return isActiveSelf; } }

        internal bool activeInHierarchy
        {
            get
            {
                if (engineDestroyed || !isActiveSelf) return false;
                Transform parent = ownTransform.parentTransform;
                return parent == null ? !isTemplate : parent.engineOwner.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (engineDestroyed || isActiveSelf == value) return;
            isActiveSelf = value;
            RefreshActive();
        }

        // tells behaviours of this object and below about a change of activeInHierarchy
        internal void RefreshActive()
        {
            bool now = activeInHierarchy;
            if (now == wasActive) return;
            wasActive = now;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour behaviour)
                {
                    if (now) behaviour.Activated();
                    else behaviour.Deactivated();
                }
                if (wasActive != now) return;   // a callback changed it again and told everyone
            }
            foreach (Transform child in ownTransform.children.ToArray())
            {
                child.engineOwner.RefreshActive();
                if (wasActive != now) return;
            }
        }

        // the transform moved under another parent (or to the roots)
        internal void ParentChanged()
        {
            roots.Remove(this);
            if (ownTransform.parentTransform == null && !engineDestroyed) roots.Add(this);
            RefreshActive();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.engineOwner = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.Register(behaviour);
                if (activeInHierarchy) behaviour.Activated();
            }
            return component;
        }

        // a type GetComponent may add when missing: a concrete component type
        static bool CanAdd(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component)
                && type != typeof(Behaviour) && type != typeof(MonoBehaviour) && type != typeof(Transform);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            if (engineDestroyed || !CanAdd(type)) return null;
            return AddComponent(type);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components)
            {
                if (c is T t) found.Add(t);
            }
            foreach (Transform child in ownTransform.children) child.engineOwner.CollectInChildren(found, includeInactive);
        }

        // calls the method of that name on every MonoBehaviour of this object
        internal void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in components.ToArray())
                {
                    if (!(c is MonoBehaviour behaviour) || c.engineDestroyed) continue;
                    MethodInfo method = LifeCycle.FindMessage(behaviour.GetType(), methodName, value);
                    if (method == null) continue;
                    received = true;
                    object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
                    LifeCycle.Invoke(behaviour, method, args);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        internal void DestroyNow()
        {
            if (engineDestroyed) return;
            foreach (Transform child in ownTransform.children.ToArray()) child.engineOwner.DestroyNow();
            wasActive = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour behaviour) behaviour.Deactivated();
            }
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour behaviour) behaviour.DestroyBehaviour();
                c.engineDestroyed = true;
            }
            engineDestroyed = true;
            Transform parent = ownTransform.parentTransform;
            if (parent != null) parent.children.Remove(ownTransform);
            ownTransform.parentTransform = null;
            roots.Remove(this);
        }

        // deep copy of this object, its children and components; Awake/OnEnable run on the active copies
        internal GameObject CloneInto()
        {
            GameObject copy = CloneTree();
            copy.name = name + "(Clone)";
            roots.Add(copy);
            copy.RefreshActive();
            return copy;
        }

        GameObject CloneTree()
        {
            GameObject copy = new GameObject(name, true);   // outside the scene until CloneInto attaches it
            copy.isTemplate = false;
            copy.isActiveSelf = isActiveSelf;
            copy.layer = layer;
            ownTransform.CopyLocalTo(copy.ownTransform);
            foreach (Component c in components)
            {
                if (c is Transform) continue;
                Component clone = (Component)c.ShallowCopy();
                clone.ResetForClone(copy);
                copy.components.Add(clone);
                if (clone is MonoBehaviour behaviour) Engine.Register(behaviour);
            }
            foreach (Transform child in ownTransform.children)
            {
                child.engineOwner.CloneTree().ownTransform.AttachTo(copy.ownTransform);
            }
            return copy;
        }

        internal static void DestroyAll()
        {
            foreach (GameObject root in roots.ToArray()) root.DestroyNow();
            roots.Clear();
        }
    }
}
