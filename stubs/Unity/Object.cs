// Stand-in for UnityEngine (the Unity engine): Object (identity, null after Destroy, Destroy, Instantiate),
// Component and Behaviour.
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

        internal static void DestroyImmediate(Object obj)
        {
            if (!IsAlive(obj)) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.DestroyComponent();
            else obj.engineDestroyed = true;
        }

        public static Object Instantiate(Object original)
        {
            return Copy(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Copy(original);
        }

        static Object Copy(Object original)
        {
            if (original is GameObject go) return go.CloneInto();
            if (original is Component c)
            {
                int index = c.gameObject.components.IndexOf(c);
                return c.gameObject.CloneInto().components[index];
            }
            Object copy = original.ShallowCopy();
            copy.name = original.name + "(Clone)";
            return copy;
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
        internal T[] GetComponents<T>() { return engineOwner.GetComponents<T>(); }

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

        internal virtual void EnabledChanged() { }
    }

    internal enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
