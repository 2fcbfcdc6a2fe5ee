// Stand-in for UnityEngine (the Unity engine): MonoBehaviour life cycle (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy, OnApplicationQuit found by reflection) and coroutines with their
// yield instructions (null/number = next frame, WaitForSeconds, WaitForEndOfFrame, nested IEnumerator,
// Coroutine, WWW until isDone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool engineAwoken;
        internal bool engineStarted;
        internal bool engineEnabled;   // OnEnable told, OnDisable not yet
        internal List<Coroutine> engineCoroutines = new List<Coroutine>();

        internal bool EngineUpdating { get { return engineEnabled && !engineDestroyed; } }

        internal override void ResetForClone(GameObject newOwner)
        {
            base.ResetForClone(newOwner);
            engineAwoken = false;
            engineStarted = false;
            engineEnabled = false;
            engineCoroutines = new List<Coroutine>();
        }

        // the object became active in hierarchy
        internal void Activated()
        {
            if (engineDestroyed) return;
            if (!engineAwoken)
            {
                engineAwoken = true;
                LifeCycle.Call(this, "Awake");
            }
            if (enabled && !engineEnabled && !engineDestroyed && engineOwner.activeInHierarchy)
            {
                engineEnabled = true;
                LifeCycle.Call(this, "OnEnable");
            }
        }

        // the object became inactive in hierarchy: OnDisable, coroutines stop
        internal void Deactivated()
        {
            StopAllCoroutines();
            if (!engineEnabled) return;
            engineEnabled = false;
            LifeCycle.Call(this, "OnDisable");
        }

        internal override void EnabledChanged()
        {
            if (!engineAwoken || engineDestroyed || !engineOwner.activeInHierarchy) return;
            if (enabled && !engineEnabled)
            {
                engineEnabled = true;
                LifeCycle.Call(this, "OnEnable");
            }
            else if (!enabled && engineEnabled)
            {
                engineEnabled = false;
                LifeCycle.Call(this, "OnDisable");
            }
        }

        internal void DestroyBehaviour()
        {
            StopAllCoroutines();
            if (engineEnabled)
            {
                engineEnabled = false;
                LifeCycle.Call(this, "OnDisable");
            }
            engineDestroyed = true;
            if (engineAwoken) LifeCycle.Call(this, "OnDestroy");
        }

        internal override void DestroyComponent()
        {
            if (engineDestroyed) return;
            DestroyBehaviour();
            base.DestroyComponent();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (engineDestroyed || !engineOwner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be engineStarted because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            engineCoroutines.Add(coroutine);
            Engine.AddCoroutine(coroutine);
            coroutine.MoveNext();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            coroutine.Stop();
            engineCoroutines.Remove(coroutine);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in engineCoroutines.ToArray()) c.Stop();
            engineCoroutines.Clear();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // a running coroutine: resumed by Engine.Frame when what it waits for is over
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour engineOwner;
        internal readonly IEnumerator routine;
        internal bool done;
        int frameYielded;          // yield null / number: next frame
        float resumeTime;          // WaitForSeconds
        bool atEndOfFrame;         // WaitForEndOfFrame
        Coroutine waitingFor;      // nested coroutine
        WWW waitingWww;

        internal Coroutine(MonoBehaviour engineOwner, IEnumerator routine)
        {
            this.engineOwner = engineOwner;
            this.routine = routine;
        }

        internal void Stop()
        {
            done = true;
            engineOwner.engineCoroutines.Remove(this);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (atEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (waitingFor != null) return waitingFor.done;
            if (waitingWww != null) return waitingWww.isDone;
            return Time.frameCount > frameYielded && Time.time >= resumeTime;
        }

        // runs the routine up to its next yield
        internal void MoveNext()
        {
            atEndOfFrame = false;
            waitingFor = null;
            waitingWww = null;
            resumeTime = 0f;
            frameYielded = Time.frameCount;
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
            if (!more)
            {
                Stop();
                return;
            }
            object current = routine.Current;
            if (current is WaitForSeconds wait) resumeTime = Time.time + wait.seconds;
            else if (current is WaitForEndOfFrame) atEndOfFrame = true;
            else if (current is Coroutine nested) waitingFor = nested;
            else if (current is WWW www) waitingWww = www;
            else if (current is IEnumerator inner)
            {
                waitingFor = engineOwner.StartCoroutine(inner);
            }
        }
    }

    // finds and calls the life-cycle and message methods of behaviours by reflection
    internal static class LifeCycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string methodName)
        {
            if (cache.TryGetValue((type, methodName), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(Flags))
                {
                    if (method.Name == methodName && method.GetParameters().Length == 0) { found = method; break; }
                }
                if (found != null) break;
            }
            cache[(type, methodName)] = found;
            return found;
        }

        // a method of that name taking no argument or one that accepts the value
        internal static MethodInfo FindMessage(Type type, string methodName, object value)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(Flags))
                {
                    if (method.Name != methodName) continue;
                    ParameterInfo[] parameters = method.GetParameters();
                    if (parameters.Length == 0) return method;
                    if (parameters.Length == 1 && (value == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(value))) return method;
                }
            }
            return null;
        }

        internal static void Call(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = Find(behaviour.GetType(), methodName);
            if (method == null) return;
            object result = Invoke(behaviour, method, null);
            if (result is IEnumerator routine && behaviour.engineOwner.activeInHierarchy) behaviour.StartCoroutine(routine);
        }

        internal static object Invoke(MonoBehaviour behaviour, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
