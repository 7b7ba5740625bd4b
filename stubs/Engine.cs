// Stand-in for Unity's player loop, scene and physics triggers: sends the lifecycle messages by
// reflection, runs Invoke, coroutines and tweens, clones hierarchies and pairs sphere colliders.
// The host drives it one frame at a time with Step(dt).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        class Pending { public MonoBehaviour owner; public string method; public float at; public float rate; }
        class Routine { public MonoBehaviour owner; public IEnumerator it; public float at; public bool endOfFrame; public int frame; }

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
        static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        static readonly List<Pending> invokes = new List<Pending>();
        static readonly List<Routine> routines = new List<Routine>();
        static HashSet<long> touching = new HashSet<long>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static float fixedTimeLeft;
        static int frameCount;

        /// <summary>
        /// Forgets the whole scene and sets the clock back to zero.
        /// </summary>
        public static void Reset()
        {
            behaviours.Clear(); unstarted.Clear(); colliders.Clear(); cameras.Clear();
            invokes.Clear(); routines.Clear(); touching.Clear();
            DG.Tweening.DOTween.Clear();
            GUI.labels.Clear();
            DeviceLog.Entries.Clear();
            Time.time = 0; fixedTimeLeft = 0; frameCount = 0;
        }

        /// <summary>
        /// One frame: fixed steps with their trigger pass, then Update, Invoke, coroutines, tweens,
        /// LateUpdate, OnGUI and end-of-frame coroutines.
        /// </summary>
        public static void Step(float dt)
        {
            frameCount++;
            Time.time += dt;
            Time.unscaledDeltaTime = dt;
            fixedTimeLeft += dt;
            while (fixedTimeLeft >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedTimeLeft -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                StartPass();
                Phase("FixedUpdate");
                TriggerPass();
            }
            Time.deltaTime = dt;
            StartPass();
            Phase("Update");
            InvokePass();
            RoutinePass(false);
            DG.Tweening.DOTween.Update(dt);
            Phase("LateUpdate");
            GUI.labels.Clear();
            // OnGUI runs once a frame here, while Unity calls it once per GUI event, which is at
            // least twice a frame.
            Phase("OnGUI");
            RoutinePass(true);
        }

        internal static void Register(Component component)
        {
            if (component is MonoBehaviour b)
            {
                behaviours.Add(b);
                unstarted.Add(b);
                if (b.gameObject.activeInHierarchy) Propagate(b, true);
            }
            else if (component is Collider c) colliders.Add(c);
            else if (component is Camera cam) cameras.Add(cam);
        }

        internal static void Propagate(GameObject go, bool active)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour b) Propagate(b, active);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Propagate(child.gameObject, active);
            }
        }

        static void Propagate(MonoBehaviour b, bool active)
        {
            if (active)
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
                if (b.isActiveAndEnabled) Send(b, "OnEnable");
            }
            else
            {
                if (b.awoken && b.enabled) Send(b, "OnDisable");
                routines.RemoveAll(r => r.owner == b);
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour b) || b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Propagate(b, true);
            else if (b.awoken) Send(b, "OnDisable");
        }

        static MethodInfo Find(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount) { found = m; break; }
                }
            }
            methods[(type, name)] = found;
            return found;
        }

        internal static void Send(MonoBehaviour b, string name, params object[] args)
        {
            var m = Find(b.GetType(), name, args.Length);
            // An exception thrown by a message propagates out of Step and ends the frame, unlike
            // Unity, which logs it and goes on with the other scripts.
            if (m != null) m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        static void StartPass()
        {
            foreach (var b in unstarted.ToArray())
            {
                if (!b.awoken || !b.isActiveAndEnabled) continue;
                b.started = true;
                unstarted.Remove(b);
                Send(b, "Start");
            }
        }

        static void Phase(string name)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.started && b.isActiveAndEnabled) Send(b, name);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new Pending { owner = owner, method = method, at = Time.time + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(p => p.owner == owner && (method == null || p.method == method));
        }

        static void InvokePass()
        {
            foreach (var p in invokes.ToArray())
            {
                if (p.at > Time.time || !invokes.Contains(p)) continue;
                if (p.rate < 0) invokes.Remove(p);
                else p.at += p.rate;
                Send(p.owner, p.method);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator it)
        {
            var r = new Routine { owner = owner, it = it };
            routines.Add(r);
            Advance(r);
            // The returned Coroutine is not linked to the routine, unlike Unity's, so it cannot be
            // used to stop or wait for it.
            return new Coroutine();
        }

        static void Advance(Routine r)
        {
            if (!r.it.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            r.endOfFrame = r.it.Current is WaitForEndOfFrame;
            // Only WaitForSeconds and WaitForEndOfFrame are recognised. Any other yielded value,
            // including a nested IEnumerator or Coroutine, waits a single frame, whereas Unity
            // waits for the nested coroutine to finish. The wait is measured on Time.time.
            r.at = Time.time + (r.it.Current is WaitForSeconds w ? w.seconds : 0);
            r.frame = frameCount;
        }

        static void RoutinePass(bool endOfFrame)
        {
            foreach (var r in routines.ToArray())
            {
                if (r.endOfFrame != endOfFrame || !routines.Contains(r)) continue;
                if (!endOfFrame && (r.frame == frameCount || r.at > Time.time)) continue;
                Advance(r);
            }
        }

        static bool Live(Collider c)
        {
            return c.enabled && c.gameObject.activeInHierarchy;
        }

        static bool Overlap(Collider a, Collider b)
        {
            // Every pair of live colliders is tested as spheres scaled by the largest axis of
            // lossyScale, and overlapping pairs get trigger messages. This happens without the
            // isTrigger flag, a Rigidbody or a layer check, all of which Unity requires for
            // trigger events.
            float reach = a.radius * MaxScale(a.transform) + b.radius * MaxScale(b.transform);
            return Vector3.Distance(a.transform.position, b.transform.position) < reach;
        }

        static float MaxScale(Transform t)
        {
            var s = t.lossyScale;
            return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        static void TriggerPass()
        {
            var now = new HashSet<long>();
            var live = new List<int>();
            for (int i = 0; i < colliders.Count; i++)
            {
                if (Live(colliders[i])) live.Add(i);
            }
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    if (Overlap(colliders[live[i]], colliders[live[j]])) now.Add(((long)live[i] << 32) | (uint)live[j]);
                }
            }
            foreach (var key in now)
            {
                Trigger(key, touching.Contains(key) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach (var key in touching)
            {
                if (!now.Contains(key)) Trigger(key, "OnTriggerExit");
            }
            touching = now;
        }

        static void Trigger(long key, string message)
        {
            var a = colliders[(int)(key >> 32)];
            var b = colliders[(int)(key & 0xffffffff)];
            Trigger(a, b, message);
            Trigger(b, a, message);
        }

        static void Trigger(Collider self, Collider other, string message)
        {
            foreach (var c in self.gameObject.components.ToArray())
            {
                if (!Live(self) || !Live(other)) return;
                if (c is MonoBehaviour b && b.isActiveAndEnabled) Send(b, message, other);
            }
        }

        internal static T Clone<T>(T original) where T : Object
        {
            var source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            var root = CloneTree(source, null, map, pairs);
            foreach (var (from, to) in pairs)
            {
                CopyFields(from, to, map);
            }
            root.transform.localPosition = source.transform.position;
            root.transform.localRotation = source.transform.rotation;
            SetActiveTree(root, source);
            if (root.activeInHierarchy) Propagate(root, true);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.activeSelf = false;
            go.tag = source.tag;
            go.transform.SetParent(parent, false);
            map[source] = go;
            foreach (var c in source.components)
            {
                var copy = c is Transform ? go.transform : go.AddComponent(c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in source.transform.children)
            {
                CloneTree(child.gameObject, go.transform, map, pairs);
            }
            return go;
        }

        static void SetActiveTree(GameObject copy, GameObject source)
        {
            copy.activeSelf = source.activeSelf;
            for (int i = 0; i < copy.transform.childCount; i++)
            {
                SetActiveTree(copy.transform.GetChild(i).gameObject, source.transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Copies what Unity serialises: public and [SerializeField] fields of game scripts, every
        /// field of the engine's own types, arrays and lists element by element, with references
        /// into the cloned hierarchy pointed at the clone.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                    if (!engineType && (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || typeof(Delegate).IsAssignableFrom(f.FieldType))) continue;
                    // Values other than Unity objects, arrays and List<T> are copied by reference,
                    // so a public class instance ends up shared by the original and the clone.
                    // Types that Unity would not serialise, such as Dictionary, are copied too.
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }
}
