// Stand-in for UnityEngine (the Unity engine): the player loop. Engine is the host's handle (what the Unity
// player does): it runs frames (Start, Update, coroutines, LateUpdate, end of frame, pending Destroy),
// quits and resets. Time is the frame clock.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, float time)> pendingDestroys = new List<(Object, float)>();

        // set by Application.Quit: the host should end the program
        public static bool QuitRequested { get; internal set; }

        internal static void Register(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
        }

        internal static void AddCoroutine(Coroutine coroutine)
        {
            coroutines.Add(coroutine);
        }

        internal static void ScheduleDestroy(Object target, float time)
        {
            pendingDestroys.Add((target, time));
        }

        // one frame: Time += dt, Start pending, Update, coroutines, LateUpdate, end of frame, Destroy
        static void Frame(float dt)
        {
            Time.frameCount++;
            Time.deltaTime = dt;
            Time.time += dt;

            MonoBehaviour[] current = behaviours.ToArray();
            foreach (MonoBehaviour behaviour in current)
            {
                if (behaviour.EngineUpdating && !behaviour.engineStarted)
                {
                    behaviour.engineStarted = true;
                    LifeCycle.Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in current)
            {
                if (behaviour.EngineUpdating && behaviour.engineStarted) LifeCycle.Call(behaviour, "Update");
            }
            ResumeCoroutines(false);
            foreach (MonoBehaviour behaviour in current)
            {
                if (behaviour.EngineUpdating && behaviour.engineStarted) LifeCycle.Call(behaviour, "LateUpdate");
            }
            ResumeCoroutines(true);
            DestroyDue();
            behaviours.RemoveAll(b => b.engineDestroyed);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.Ready(endOfFrame)) coroutine.MoveNext();
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void DestroyDue()
        {
            List<(Object target, float time)> due = pendingDestroys.FindAll(p => p.time <= Time.time);
            pendingDestroys.RemoveAll(p => p.time <= Time.time);
            foreach ((Object target, float time) in due) Object.DestroyImmediate(target);
        }

        static float FrameInterval
        {
            get { return Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 30f; }
        }

        // frames of 1/targetFrameRate covering the given seconds, without sleeping
        public static void Step(float seconds)
        {
            float interval = FrameInterval;
            int frames = Math.Max(1, (int)Math.Round(seconds / interval));
            for (int i = 0; i < frames; i++) Frame(interval);
        }

        // frames in real time for the given seconds (sleeps between frames)
        public static void Run(float seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                double next = last + FrameInterval;
                double wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                double now = clock.Elapsed.TotalSeconds;
                Frame((float)(now - last));
                last = now;
            }
        }

        // OnApplicationQuit on every MonoBehaviour
        public static void Quit()
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.engineDestroyed) LifeCycle.Call(behaviour, "OnApplicationQuit");
            }
        }

        // destroys every object and clears the engine's state (tests run one after another)
        public static void Reset()
        {
            pendingDestroys.Clear();
            GameObject.DestroyAll();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            Resources.Reset();
            PlayerPrefs.Reset();
            QuitRequested = false;
            Input.Reset();
            Application.Reset();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.frameCount = 0;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        internal static int frameCount { get; set; }
    }
}
