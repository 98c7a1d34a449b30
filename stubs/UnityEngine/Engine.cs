// Stand-in for Unity's player loop (Unity engine): the frame driver for the host and tests, the MonoBehaviour life cycle, coroutines, destroys, scenes and the log.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        private sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnGUI, OnApplicationPause, OnApplicationQuit, OnRectTransformDimensionsChange;
        }

        private sealed class PendingOperation
        {
            public AsyncOperation Operation;
            public int Frame;
            public Action Action;
        }

        private static readonly object s_LogLock = new object();
        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> s_DelayedDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly List<PendingOperation> s_PendingOperations = new List<PendingOperation>();
        private static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        private static readonly ConcurrentQueue<Action> s_MainThreadQueue = new ConcurrentQueue<Action>();
        private static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static int s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
        private static int s_Stamp;

        public static readonly List<string> Log = new List<string>();
        public static int ErrorCount { get; private set; }
        public static bool QuitRequested { get; private set; }
        public static bool IsPaused { get; private set; }
        public static bool RealTime { get; set; }

        #region loop driver

        public static void Reset()
        {
            s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.m_IsDestroyed && ReferenceEquals(go.m_Transform.m_Parent, null))
                {
                    DestroyGameObject(go);
                }
            }
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_PendingStart.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_DelayedDestroy.Clear();
            s_PendingOperations.Clear();
            s_Scenes.Clear();
            while (s_MainThreadQueue.TryDequeue(out _))
            {
            }
            Time.Reset();
            Resources.ResetCache();
            PlayerPrefs.ResetCache();
            InputQueue.Clear();
            QuitRequested = false;
            IsPaused = false;
            lock (s_LogLock)
            {
                Log.Clear();
                ErrorCount = 0;
            }
            s_Clock.Restart();
        }

        public static void Tick(float dt)
        {
            InputQueue.NextFrame();
            s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
            if (RealTime)
            {
                double ahead = Time.unscaledTime + dt - s_Clock.Elapsed.TotalSeconds;
                if (ahead > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(ahead));
                }
            }
            Time.Advance(dt);
            s_Behaviours.RemoveAll(b => b.m_IsDestroyed);
            s_GameObjects.RemoveAll(g => g.m_IsDestroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);

            RunMainThreadQueue();
            RunPendingOperations();
            RunStarts();

            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started && mb.isActiveAndEnabled)
                {
                    Call(mb, GetMessages(mb.GetType()).Update);
                }
            }

            ResumeCoroutines(false);
            RunDelayedDestroys();

            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started && mb.isActiveAndEnabled)
                {
                    Call(mb, GetMessages(mb.GetType()).LateUpdate);
                }
            }
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started && mb.isActiveAndEnabled)
                {
                    Call(mb, GetMessages(mb.GetType()).OnGUI);
                }
            }

            ResumeCoroutines(true);
            RunPendingDestroys();
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds, float dt)
        {
            float elapsed = 0f;
            while (!done())
            {
                if (elapsed >= maxSeconds)
                {
                    return false;
                }
                Tick(dt);
                elapsed += dt;
            }
            return true;
        }

        public static void RegisterScene(string name, Action build)
        {
            s_Scenes[name] = build;
        }

        public static void Pause(bool paused)
        {
            IsPaused = paused;
            Broadcast(m => m.OnApplicationPause, new object[] { paused });
        }

        public static void SetPaths(string dataPath, string persistentDataPath)
        {
            Application.SetPaths(dataPath, persistentDataPath);
        }

        public static void RunOnMainThread(Action action)
        {
            if (Thread.CurrentThread.ManagedThreadId == s_MainThreadId)
            {
                Guard(action);
            }
            else
            {
                s_MainThreadQueue.Enqueue(action);
            }
        }

        internal static void Quit()
        {
            if (QuitRequested)
            {
                return;
            }
            QuitRequested = true;
            Broadcast(m => m.OnApplicationQuit, null);
        }

        private static void Broadcast(Func<Messages, MethodInfo> message, object[] args)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_IsDestroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy)
                {
                    Call(mb, message(GetMessages(mb.GetType())), args);
                }
            }
        }

        private static void RunMainThreadQueue()
        {
            int n = s_MainThreadQueue.Count;
            while (n-- > 0 && s_MainThreadQueue.TryDequeue(out Action a))
            {
                Guard(a);
            }
        }

        private static void RunPendingOperations()
        {
            foreach (PendingOperation p in s_PendingOperations.ToArray())
            {
                if (p.Frame <= Time.frameCount)
                {
                    s_PendingOperations.Remove(p);
                    if (p.Action != null)
                    {
                        Guard(p.Action);
                    }
                    p.Operation.Complete();
                }
            }
        }

        internal static void AddOperation(AsyncOperation op, Action action)
        {
            s_PendingOperations.Add(new PendingOperation { Operation = op, Frame = Time.frameCount + 1, Action = action });
        }

        internal static AsyncOperation LoadScene(string name, bool single)
        {
            Action build;
            if (name == null || !s_Scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            Action load = () =>
            {
                if (single)
                {
                    foreach (GameObject go in AllGameObjects())
                    {
                        if (ReferenceEquals(go.m_Transform.m_Parent, null) && !go.m_DontDestroyOnLoad)
                        {
                            DestroyGameObject(go);
                        }
                    }
                }
                build();
            };
            AsyncOperation op = new AsyncOperation();
            AddOperation(op, load);
            return op;
        }

        #endregion

        #region log

        internal static void Write(string level, string message)
        {
            string line = "[" + level + "] " + message;
            lock (s_LogLock)
            {
                Log.Add(line);
                if (level == "Error" || level == "Exception")
                {
                    ErrorCount++;
                }
                Console.Out.WriteLine(line);
            }
        }

        private static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        #endregion

        #region objects

        internal static void RegisterGameObject(GameObject go)
        {
            s_GameObjects.Add(go);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.m_IsDestroyed && !go.m_Transform.root.m_GameObject.m_IsAsset)
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_IsDestroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static Component CreateComponentInstance(Type type)
        {
            return (Component)Activator.CreateInstance(type, true);
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            s_Behaviours.Add(mb);
            if (c.m_GameObject.activeInHierarchy)
            {
                AwakeAndEnable(mb);
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    AwakeAndEnable(mb);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf && !child.m_IsDestroyed && go.activeInHierarchy)
                {
                    Activate(child.m_GameObject);
                }
            }
        }

        private static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.m_IsDestroyed)
            {
                return;
            }
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, GetMessages(mb.GetType()).Awake);
            }
            if (mb.m_Enabled && !mb.m_EnableSent && mb.isActiveAndEnabled)
            {
                SendEnable(mb);
            }
        }

        private static void SendEnable(MonoBehaviour mb)
        {
            mb.m_EnableSent = true;
            Call(mb, GetMessages(mb.GetType()).OnEnable);
            if (!mb.m_Started && !mb.m_StartQueued)
            {
                mb.m_StartQueued = true;
                s_PendingStart.Add(mb);
            }
        }

        private static void SendDisable(MonoBehaviour mb)
        {
            if (mb.m_EnableSent)
            {
                mb.m_EnableSent = false;
                Call(mb, GetMessages(mb.GetType()).OnDisable);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    SendDisable(mb);
                    StopCoroutines(mb, co => true);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    Deactivate(child.m_GameObject);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb.m_IsDestroyed || !mb.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.m_Enabled)
            {
                if (!mb.m_EnableSent)
                {
                    SendEnable(mb);
                }
            }
            else
            {
                SendDisable(mb);
            }
        }

        internal static void DimensionsChanged(RectTransform rt)
        {
            GameObject go = rt.m_GameObject;
            if (go == null || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.m_Awoken && !mb.m_IsDestroyed)
                {
                    Call(mb, GetMessages(mb.GetType()).OnRectTransformDimensionsChange);
                }
            }
            foreach (Transform child in rt.m_Children.ToArray())
            {
                RectTransform crt = child as RectTransform;
                if (!ReferenceEquals(crt, null))
                {
                    DimensionsChanged(crt);
                }
            }
        }

        private static void RunStarts()
        {
            for (int guard = 0; guard < 100 && s_PendingStart.Count > 0; guard++)
            {
                MonoBehaviour[] list = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in list)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Started || mb.m_IsDestroyed || !mb.isActiveAndEnabled)
                    {
                        continue;
                    }
                    mb.m_Started = true;
                    IEnumerator routine = Call(mb, GetMessages(mb.GetType()).Start) as IEnumerator;
                    if (routine != null)
                    {
                        StartCoroutine(mb, routine);
                    }
                }
            }
        }

        #endregion

        #region destroy

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f)
            {
                s_DelayedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.m_DestroyPending)
                {
                    return;
                }
                go.m_DestroyPending = true;
            }
            s_PendingDestroy.Add(obj);
        }

        private static void RunDelayedDestroys()
        {
            foreach (KeyValuePair<Object, float> d in s_DelayedDestroy.ToArray())
            {
                if (d.Value <= Time.time)
                {
                    s_DelayedDestroy.Remove(d);
                    ScheduleDestroy(d.Key, 0f);
                }
            }
        }

        private static void RunPendingDestroys()
        {
            for (int guard = 0; guard < 100 && s_PendingDestroy.Count > 0; guard++)
            {
                Object[] list = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in list)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_IsDestroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if (c == null)
            {
                obj.m_IsDestroyed = true;
                return;
            }
            if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed (" + c.name + ")");
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                SendDisable(mb);
                StopCoroutines(mb, co => true);
                if (mb.m_Awoken)
                {
                    Call(mb, GetMessages(mb.GetType()).OnDestroy);
                }
            }
            c.m_GameObject.m_Components.RemoveAll(x => ReferenceEquals(x, c));
            c.m_IsDestroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.m_IsDestroyed)
            {
                return;
            }
            Transform parent = go.m_Transform.m_Parent;
            if (!ReferenceEquals(parent, null))
            {
                parent.m_Children.RemoveAll(x => ReferenceEquals(x, go.m_Transform));
                go.m_Transform.m_Parent = null;
            }
            Deactivate(go);
            DestroyTree(go);
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.m_Awoken && !mb.m_IsDestroyed)
                {
                    Call(mb, GetMessages(mb.GetType()).OnDestroy);
                }
                c.m_IsDestroyed = true;
            }
            go.m_IsDestroyed = true;
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                DestroyTree(child.m_GameObject);
            }
        }

        #endregion

        #region coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogException(new NullReferenceException("routine is null"));
                return null;
            }
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (ReferenceEquals(co.m_Owner, owner) && match(co))
                {
                    co.m_Done = true;
                }
            }
        }

        private static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack[co.m_Stack.Count - 1];
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_Done = true;
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.RemoveAt(co.m_Stack.Count - 1);
                    if (co.m_Stack.Count == 0)
                    {
                        co.m_Done = true;
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                co.m_YieldFrame = Time.frameCount;
                co.m_YieldStamp = s_Stamp;
                co.m_WaitFor = null;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    co.m_Stack.Add(nested);
                    continue;
                }
                Coroutine other = y as Coroutine;
                if (other != null)
                {
                    if (other.m_Done)
                    {
                        continue;
                    }
                    co.m_Wait = Coroutine.WaitKind.Routine;
                    co.m_WaitFor = other;
                    return;
                }
                WaitForSeconds seconds = y as WaitForSeconds;
                if (seconds != null)
                {
                    co.m_Wait = Coroutine.WaitKind.Seconds;
                    co.m_WaitUntil = Time.time + seconds.m_Seconds;
                    return;
                }
                if (y is WaitForEndOfFrame)
                {
                    co.m_Wait = Coroutine.WaitKind.EndOfFrame;
                    return;
                }
                AsyncOperation op = y as AsyncOperation;
                if (op != null)
                {
                    co.m_Wait = Coroutine.WaitKind.Operation;
                    co.m_WaitFor = op;
                    return;
                }
                co.m_Wait = Coroutine.WaitKind.Frame;
                return;
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            s_Stamp++;
            int stamp = s_Stamp;
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done)
                {
                    continue;
                }
                if (co.m_Owner.m_IsDestroyed || !co.m_Owner.m_GameObject.activeInHierarchy)
                {
                    co.m_Done = true;
                    continue;
                }
                bool ready;
                if (endOfFrame)
                {
                    ready = co.m_Wait == Coroutine.WaitKind.EndOfFrame && co.m_YieldStamp < stamp;
                }
                else
                {
                    switch (co.m_Wait)
                    {
                        case Coroutine.WaitKind.Frame:
                            ready = Time.frameCount > co.m_YieldFrame;
                            break;
                        case Coroutine.WaitKind.Seconds:
                            ready = Time.frameCount > co.m_YieldFrame && Time.time >= co.m_WaitUntil;
                            break;
                        case Coroutine.WaitKind.Operation:
                            ready = Time.frameCount > co.m_YieldFrame && ((AsyncOperation)co.m_WaitFor).isDone;
                            break;
                        case Coroutine.WaitKind.Routine:
                            ready = ((Coroutine)co.m_WaitFor).m_Done;
                            break;
                        default:
                            ready = false;
                            break;
                    }
                }
                if (ready)
                {
                    Step(co);
                }
            }
        }

        #endregion

        #region messages

        private static Messages GetMessages(Type type)
        {
            Messages m;
            if (s_Messages.TryGetValue(type, out m))
            {
                return m;
            }
            m = new Messages
            {
                Awake = Find(type, "Awake"),
                OnEnable = Find(type, "OnEnable"),
                Start = Find(type, "Start"),
                Update = Find(type, "Update"),
                LateUpdate = Find(type, "LateUpdate"),
                OnDisable = Find(type, "OnDisable"),
                OnDestroy = Find(type, "OnDestroy"),
                OnGUI = Find(type, "OnGUI"),
                OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool)),
                OnApplicationQuit = Find(type, "OnApplicationQuit"),
                OnRectTransformDimensionsChange = Find(type, "OnRectTransformDimensionsChange"),
            };
            s_Messages[type] = m;
            return m;
        }

        private static MethodInfo Find(Type type, string name, params Type[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, flags, null, args, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        private static object Call(MonoBehaviour mb, MethodInfo method, object[] args = null)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        #endregion
    }
}
