// Stand-in for Unity's engine (UnityEngine): the player loop. Messages found by name (private ones
// too), lifetimes, Instantiate's copy of a hierarchy, coroutines, timed destroys and scene loads, all
// driven by frames that the host runs (see Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSecondsRealtime(float time) { m_Seconds = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_Until;
        internal int m_Frame;
        internal bool m_Done;
    }

    public class AsyncOperation : YieldInstruction { }

    internal static class Runtime
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> s_TimedDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        internal static readonly Queue<string> s_SceneLoads = new Queue<string>();
        internal static int s_Suspend;
        internal static bool s_InFixedStep;

        internal static void Clear()
        {
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                }
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_TimedDestroy.Clear();
            s_SceneLoads.Clear();
            s_Suspend = 0;
            s_InFixedStep = false;
        }

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        internal static List<GameObject> LiveObjects() { return s_Objects.Where(g => !g.m_Destroyed).ToList(); }

        internal static Component Attach(GameObject go, Component component)
        {
            component.m_GameObject = go;
            go.m_Components.Add(component);
            if (component is MonoBehaviour)
            {
                s_Behaviours.Add((MonoBehaviour)component);
            }
            Physics.Track(component, true);
            return component;
        }

        internal static void ComponentAdded(Component component)
        {
            InitSerializedFields(component);
            MonoBehaviour mb = component as MonoBehaviour;
            if (mb != null && s_Suspend == 0 && mb.gameObject.activeInHierarchy)
            {
                Wake(mb);
            }
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                Send(mb, "OnEnable");
            }
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (found != null)
                {
                    break;
                }
            }
            s_Methods[key] = found;
            return found;
        }

        internal static bool Send(Component target, string message, object argument = null)
        {
            MethodInfo method = FindMethod(target.GetType(), message);
            if (method == null)
            {
                return false;
            }
            object[] args = method.GetParameters().Length == 0 ? new object[0] : new object[] { argument };
            try
            {
                object result = method.Invoke(target, args);
                // Any message that returns an IEnumerator starts a coroutine, including Awake and
                // Update. In Unity, only messages such as Start and the collision callbacks can
                // run as coroutines.
                if (result is IEnumerator && target is MonoBehaviour)
                {
                    StartCoroutine((MonoBehaviour)target, (IEnumerator)result);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        /// <summary>Sends a message to every live behaviour of an object, as SendMessage does.</summary>
        internal static void SendToObject(GameObject go, string message, object argument)
        {
            foreach (Component c in go.m_Components.ToList())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                // Disabled behaviours are skipped here, unlike Unity's SendMessage, which also
                // reaches disabled scripts as long as their object is active.
                if (mb != null && !mb.m_Destroyed && mb.m_Enabled && go.activeInHierarchy)
                {
                    Send(mb, message, argument);
                }
            }
        }

        // ---- activation ----

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_ActiveSelf == value)
            {
                return;
            }
            bool wasActive = go.activeInHierarchy;
            go.m_ActiveSelf = value;
            ActiveMaybeChanged(go, wasActive);
        }

        internal static void ActiveMaybeChanged(GameObject go, bool wasActive)
        {
            if (s_Suspend > 0)
            {
                return;
            }
            bool nowActive = go.activeInHierarchy;
            if (nowActive && !wasActive)
            {
                WakeTree(go);
            }
            else if (!nowActive && wasActive)
            {
                SleepTree(go);
            }
        }

        private static void WakeTree(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToList())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed)
                {
                    Wake(mb);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToList())
            {
                WakeTree(child.gameObject);
            }
        }

        private static void SleepTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToList())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed && mb.m_Awoken)
                {
                    if (mb.m_Enabled)
                    {
                        Send(mb, "OnDisable");
                    }
                    StopCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToList())
            {
                if (child.gameObject.m_ActiveSelf)
                {
                    SleepTree(child.gameObject);
                }
            }
        }

        internal static void SetEnabled(Behaviour behaviour, bool value)
        {
            if (behaviour.m_Enabled == value)
            {
                return;
            }
            behaviour.m_Enabled = value;
            MonoBehaviour mb = behaviour as MonoBehaviour;
            if (mb != null && mb.m_Awoken && mb.gameObject.activeInHierarchy)
            {
                Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }

        // ---- destroy ----

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null)
            {
                return;
            }
            if (t > 0)
            {
                s_TimedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
            else if (!obj.m_DestroyPending)
            {
                obj.m_DestroyPending = true;
                s_PendingDestroy.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                if (go.activeInHierarchy)
                {
                    SleepTree(go);
                }
                DestroyTree(go);
                Transform parent = go.transform.m_Parent;
                if (parent != null)
                {
                    parent.m_Children.Remove(go.transform);
                }
            }
            else if (component is Transform)
            {
                DestroyNow(component.gameObject);
            }
            else if (component != null)
            {
                MonoBehaviour mb = component as MonoBehaviour;
                if (mb != null && mb.m_Awoken)
                {
                    if (mb.m_Enabled && mb.gameObject.activeInHierarchy)
                    {
                        Send(mb, "OnDisable");
                    }
                    Send(mb, "OnDestroy");
                    StopCoroutines(mb);
                }
                component.gameObject.m_Components.Remove(component);
                Forget(component);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToList())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.m_Awoken && !mb.m_Destroyed)
                {
                    Send(mb, "OnDestroy");
                    StopCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToList())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go.m_Components)
            {
                Forget(c);
            }
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        private static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour)
            {
                s_Behaviours.Remove((MonoBehaviour)c);
            }
            Physics.Track(c, false);
        }

        private static void ProcessDestroys()
        {
            List<KeyValuePair<Object, float>> due = s_TimedDestroy.Where(p => p.Value <= Time.time).ToList();
            foreach (KeyValuePair<Object, float> entry in due)
            {
                s_TimedDestroy.Remove(entry);
                s_PendingDestroy.Add(entry.Key);
            }
            while (s_PendingDestroy.Count > 0)
            {
                Object obj = s_PendingDestroy[0];
                s_PendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        // ---- instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                Object copy = original.CloneShallow();
                copy.m_Destroyed = false;
                copy.m_DestroyPending = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone;
            s_Suspend++;
            try
            {
                clone = CloneTree(sourceObject, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                {
                    if (pair.Key is Component && pair.Key.GetType() != typeof(Transform))
                    {
                        CopyFields(pair.Key, pair.Value, map);
                        InitSerializedFields(pair.Value);
                    }
                }
                Transform t = clone.transform;
                if (parent != null)
                {
                    t.m_Parent = parent;
                    parent.m_Children.Add(t);
                }
                if (position.HasValue)
                {
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (parent != null && worldSpace)
                {
                    t.position = sourceObject.transform.position;
                    t.rotation = sourceObject.transform.rotation;
                }
                clone.name = sourceObject.name + "(Clone)";
            }
            finally
            {
                s_Suspend--;
            }
            WakeTree(clone);
            return original is GameObject ? (Object)clone : map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.AddComponent(source.transform.GetType());
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(copy, nc);
                map[c] = nc;
                if (c is Behaviour)
                {
                    ((Behaviour)nc).m_Enabled = ((Behaviour)c).m_Enabled;
                }
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.m_Parent = copy.transform;
                copy.transform.m_Children.Add(childCopy.transform);
            }
            return copy;
        }

        private static bool IsBaseType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && !IsBaseType(t) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsNotSerialized || f.IsInitOnly)
                    {
                        continue;
                    }
                    if (engineType)
                    {
                        f.SetValue(target, Remap(f.GetValue(source), map, 0));
                    }
                    else if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                    {
                        f.SetValue(target, Remap(f.GetValue(source), map, 0));
                    }
                }
            }
        }

        /// <summary>
        /// As Unity's serializer does, leaves no serialized string, array, list or serializable class
        /// field of a script null: each gets an empty value.
        /// </summary>
        internal static void InitSerializedFields(object target)
        {
            for (Type t = target.GetType(); t != null && !IsBaseType(t) && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        || !IsSerializable(f.FieldType) || f.GetValue(target) != null)
                    {
                        continue;
                    }
                    Type type = f.FieldType;
                    if (type == typeof(string))
                    {
                        f.SetValue(target, "");
                    }
                    else if (type.IsArray)
                    {
                        f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                    }
                    else if (!typeof(Object).IsAssignableFrom(type) && !type.IsValueType)
                    {
                        f.SetValue(target, Activator.CreateInstance(type, true));
                    }
                }
            }
        }

        private static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray || IsList(t))
            {
                Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                return (!t.IsArray || t.GetArrayRank() == 1) && !element.IsArray && !IsList(element) && IsSerializable(element);
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
                && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t);
        }

        private static object Remap(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || depth > 10)
            {
                return value;
            }
            Object obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate)
            {
                return value;
            }
            if (t.IsArray)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(Remap(source.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    copy.Add(Remap(item, map, depth + 1));
                }
                return copy;
            }
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType)
            {
                return value;
            }
            if (!IsSerializable(t))
            {
                return value;
            }
            object result = t.IsValueType ? value : (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t));
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                {
                    f.SetValue(result, Remap(f.GetValue(value), map, depth + 1));
                }
            }
            return result;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null)
            {
                co.m_Done = true;
                s_Coroutines.Remove(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines.Where(c => c.m_Owner == (object)owner).ToList())
            {
                StopCoroutine(co);
            }
        }

        private static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(co);
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        StopCoroutine(co);
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    co.m_Stack.Push((IEnumerator)current);
                    continue;
                }
                co.m_Wait = current;
                co.m_Frame = Time.frameCount;
                if (current is WaitForSeconds)
                {
                    co.m_Until = Time.time + ((WaitForSeconds)current).m_Seconds;
                }
                else if (current is WaitForSecondsRealtime)
                {
                    co.m_Until = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)current).m_Seconds;
                }
                return;
            }
        }

        private static bool Ready(Coroutine co, string phase)
        {
            object wait = co.m_Wait;
            if (wait is WaitForEndOfFrame)
            {
                return phase == "end";
            }
            if (phase != "update" || co.m_Frame >= Time.frameCount)
            {
                return false;
            }
            if (wait is WaitForSeconds)
            {
                return Time.time >= co.m_Until;
            }
            if (wait is WaitForSecondsRealtime)
            {
                return Time.realtimeSinceStartup >= co.m_Until;
            }
            if (wait is Coroutine)
            {
                return ((Coroutine)wait).m_Done;
            }
            // Yielding an AsyncOperation falls through to this case, so it only waits until the
            // next frame's update, unlike Unity, where the coroutine waits until the operation has
            // finished.
            return true;
        }

        private static void RunCoroutines(string phase)
        {
            foreach (Coroutine co in s_Coroutines.ToList())
            {
                if (!co.m_Done && Ready(co, phase))
                {
                    Step(co);
                }
            }
        }

        // ---- the frame ----

        private static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToList())
            {
                if (!mb.m_Started && mb.m_Awoken && mb.m_Enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.m_Started = true;
                    Send(mb, "Start");
                }
            }
        }

        private static void RunPhase(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToList())
            {
                if (mb.m_Started && mb.m_Enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
                {
                    Send(mb, message);
                }
            }
        }

        internal static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            ProcessSceneLoads();
            RunStarts();

            float scaledDelta = Math.Min(deltaTime, Time.maximumDeltaTime) * Time.timeScale;
            float newTime = Time.m_Time + scaledDelta;
            s_InFixedStep = true;
            try
            {
                while (Time.fixedTime + Time.fixedDeltaTime <= newTime + 1e-6f)
                {
                    Time.fixedTime += Time.fixedDeltaTime;
                    RunPhase("FixedUpdate");
                    Physics.Step(Time.fixedDeltaTime);
                }
            }
            finally
            {
                s_InFixedStep = false;
            }
            Time.m_Time = newTime;
            Time.m_DeltaTime = scaledDelta;
            RunStarts();
            RunPhase("Update");
            RunCoroutines("update");
            RunPhase("LateUpdate");
            RunCoroutines("end");
            ProcessDestroys();
            Input.EndFrame();
        }

        // ---- scenes ----

        private static void ProcessSceneLoads()
        {
            // A load asked for while this one is built waits for the next frame.
            for (int pending = s_SceneLoads.Count; pending > 0; pending--)
            {
                string sceneName = s_SceneLoads.Dequeue();
                foreach (GameObject go in LiveObjects())
                {
                    if (go.transform.m_Parent == null && !go.m_DontDestroyOnLoad && !go.m_IsPrefab && !go.m_Destroyed)
                    {
                        DestroyNow(go);
                    }
                }
                SceneManager.s_ActiveScene = new Scene(sceneName);
                Action builder;
                if (Host.s_SceneBuilders.TryGetValue(sceneName, out builder))
                {
                    builder();
                }
                SceneManager.RaiseSceneLoaded();
            }
        }
    }
}
