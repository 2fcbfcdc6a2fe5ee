// Stand-in for UnityEngine (the Unity engine): Object (identity, null after Destroy, Destroy, Instantiate,
// FindObjectOfType), Component and Behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool engineDestroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // Unity objects compare equal to null once destroyed
        static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.engineDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = IsAlive(a), aliveB = IsAlive(b);
            if (!aliveA || !aliveB) return aliveA == aliveB;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && !IsAlive(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal Object ShallowCopy()
        {
            return (Object)MemberwiseClone();
        }

        // Destroy happens at the end of the frame (or after t seconds), as in Unity
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsAlive(obj)) return;
            Engine.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsAlive(obj)) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.DestroyComponent();
            else obj.engineDestroyed = true;
        }

        public static Object Instantiate(Object original)
        {
            return Copy(original, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Copy(original, parent);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Copy(original, null);
        }

        static Object Copy(Object original, Transform parent)
        {
            if (original is GameObject go) return go.CloneInto(parent);
            if (original is Component c)
            {
                int index = c.gameObject.components.IndexOf(c);
                return c.gameObject.CloneInto(parent).components[index];
            }
            Object copy = original.ShallowCopy();
            copy.name = original.name + "(Clone)";
            return copy;
        }


        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject root in GameObject.AllRoots)
            {
                if (!root.activeInHierarchy) continue;
                foreach (T c in root.GetComponentsInChildren<T>()) return c;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject engineOwner;

        public GameObject gameObject { get { return engineOwner; } }
        public Transform transform { get { return engineOwner.transform; } }

        public override string name
        {
            get { return engineOwner.name; }
            set { engineOwner.name = value; }
        }

        public T GetComponent<T>() { return engineOwner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return engineOwner.GetComponent(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return engineOwner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponents<T>() { return engineOwner.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return engineOwner.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            engineOwner.SendMessage(methodName, value, options);
        }

        // engine state of a copy made by Instantiate
        internal virtual void ResetForClone(GameObject newOwner)
        {
            engineOwner = newOwner;
            engineDestroyed = false;
        }

        internal virtual void DestroyComponent()
        {
            if (engineDestroyed) return;
            engineOwner.components.Remove(this);
            engineDestroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                EnabledChanged();
            }
        }

        public bool isActiveAndEnabled
        {
            get { return isEnabled && !engineDestroyed && engineOwner.activeInHierarchy; }
        }

        internal virtual void EnabledChanged() { }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
