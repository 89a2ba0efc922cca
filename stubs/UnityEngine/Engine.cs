// The frame loop of the engine stand-in: what Unity's player does between the game's scripts.
// It keeps the live objects, calls the life-cycle messages (Awake, OnEnable, Start, FixedUpdate,
// Update, LateUpdate, OnDisable, OnDestroy), runs coroutines and Invoke, destroys at the end of
// the frame, loads scenes through the host's scene builder and fills the inspector fields that
// no scene file fills with blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Builds scene N: set by the host, which holds the scene table.</summary>
		public static Action<int> SceneBuilder;
		/// <summary>Finishes scene N once the blank placeholders fill its unset fields, before Awake: set by the host.</summary>
		public static Action<int> SceneFilled;
		/// <summary>Scene names by index, for LoadLevel(name) and loadedLevelName.</summary>
		public static string[] SceneNames = new string[0];
		/// <summary>
		/// Each Frame hands this fixed step to Time.BeginFrame, so every frame lasts exactly a
		/// sixtieth of a second of game time, where Unity's player measures the real time between
		/// frames.
		/// </summary>
		public const float FrameStep = 1f / 60f;
		/// <summary>Exceptions thrown by the game's callbacks, logged and counted as Unity does.</summary>
		public static int ExceptionCount;

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<Component> s_components = new List<Component>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<AsyncOperation> s_asyncOps = new List<AsyncOperation>();
		static List<Component> s_deferred;
		internal static bool s_creatingAsset;
		static int s_pendingScene = -1;
		internal static int s_frameCount;

		class InvokeEntry { public MonoBehaviour owner; public string method; public float due, rate; }

		public static IEnumerable<GameObject> Objects { get { return s_objects.Where(o => !o.m_destroyed).ToList(); } }
		public static IEnumerable<GameObject> Roots { get { return Objects.Where(o => o.transform.parent == null); } }

		internal static void Register(GameObject go) { s_objects.Add(go); }

		/// <summary>Drops every object, coroutine and pending call: a fresh start of the player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToList()) { go.m_destroyed = true; foreach (Component c in go.m_components) c.m_destroyed = true; }
			s_objects.Clear(); s_components.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_destroys.Clear(); s_asyncOps.Clear();
			s_pendingScene = -1; s_frameCount = 0; ExceptionCount = 0;
			Application.loadedLevel = -1; Application.loadedLevelName = "";
			Time.Reset(); Input.Reset();
		}

		public static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			return null;
		}

		// ---------- components and life cycle ----------

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
			var c = (Component)Activator.CreateInstance(type, true);
			go.AttachRaw(c);
			if (go.m_asset) return c;
			s_components.Add(c);
			if (go.m_placeholder) FillFields(c);
			if (s_deferred != null) { s_deferred.Add(c); return c; }
			if (go.activeInHierarchy) Wake(c);
			return c;
		}

		static void Wake(Component c)
		{
			if (c.m_destroyed) return;
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				// Play-on-awake particle systems and sounds start only on a component's first wake
				// here, because m_awoken is cleared only on destroy; Unity starts them again each
				// time the object is reactivated.
				if (c is ParticleSystem ps && ps.playOnAwake) ps.Play(false);
				if (c is AudioSource au && au.playOnAwake && au.clip != null) au.Play();
				Call(c, "Awake");
			}
			if (c is Behaviour b && b.enabled && !c.m_enabledCalled && b.gameObject.activeInHierarchy && !c.m_destroyed)
			{
				c.m_enabledCalled = true;
				Call(c, "OnEnable");
			}
		}

		static void Sleep(Component c)
		{
			if (c.m_enabledCalled) { c.m_enabledCalled = false; Call(c, "OnDisable"); }
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			if (go.m_asset || go.m_destroyed) return;
			bool now = go.activeInHierarchy;
			if (now == wasActive) return;
			foreach (Transform t in go.transform.Walk(true).ToList())
			{
				if (t != go.transform && (!t.gameObject.m_activeSelf || !ParentChainActiveBelow(t, go))) continue;
				foreach (Component c in t.gameObject.m_components.ToList())
				{
					if (now) { if (s_deferred == null || !s_deferred.Contains(c)) Wake(c); }
					else { Sleep(c); if (c is MonoBehaviour mb) StopCoroutines(mb, null, null); }
				}
			}
		}
		static bool ParentChainActiveBelow(Transform t, GameObject top)
		{
			for (Transform p = t.parent; p != null && p != top.transform; p = p.parent) if (!p.gameObject.m_activeSelf) return false;
			return true;
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.gameObject == null || b.gameObject.m_asset || !b.gameObject.activeInHierarchy) return;
			if (b.enabled) Wake(b); else Sleep(b);
		}

		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		public static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (s_methods.TryGetValue(key, out MethodInfo found)) return found;
			MethodInfo m = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			s_methods[key] = m;
			return m;
		}

		static bool Call(Component c, string method, object arg = null, bool withArg = false)
		{
			if (!(c is MonoBehaviour)) return false;
			MethodInfo m = FindMethod(c.GetType(), method);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				if (arg == null || !pt.IsInstanceOfType(arg))
				{
					if (arg != null && pt.IsPrimitive && arg is IConvertible) arg = Convert.ChangeType(arg, pt);
					else if (arg != null) return false;
					else arg = pt.IsValueType ? Activator.CreateInstance(pt) : null;
				}
				args = new[] { arg };
			}
			object result = Invoke(c, m, args);
			if (result is IEnumerator e && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy) StartCoroutine(mb, e, method);
			return true;
		}

		static object Invoke(Component c, MethodInfo m, object[] args)
		{
			try { return m.Invoke(c, args); }
			catch (TargetInvocationException ex)
			{
				ExceptionCount++;
				Debug.LogException(ex.InnerException ?? ex);
				return null;
			}
		}

		internal static bool Send(GameObject go, string method, object value)
		{
			if (!go.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in go.m_components.ToList())
				if (!c.m_destroyed && Call(c, method, value, true)) any = true;
			return any;
		}

		// ---------- the frame ----------

		/// <summary>Runs one frame of the player.</summary>
		public static void Frame()
		{
			if (s_pendingScene >= 0) { int n = s_pendingScene; s_pendingScene = -1; LoadSceneNow(n); }
			s_frameCount++;
			Time.BeginFrame(FrameStep);
			StartPending();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				Time.BeginFixed();
				foreach (Component c in Live()) if (StillLive(c)) Call(c, "FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.EndFixed();
				StartPending();
			}
			foreach (Component c in Live()) if (StillLive(c)) Call(c, "Update");
			foreach (Component c in s_components.ToList())
				if (c is ITicking t && !c.m_destroyed && c.gameObject.activeInHierarchy) t.Tick(Time.deltaTime);
			RunInvokes();
			RunCoroutines();
			foreach (Component c in Live()) if (StillLive(c)) Call(c, "LateUpdate");
			Input.EndFrame();
			RunDestroys();
			AdvanceAsync();
		}

		/// <summary>Ends the run as the player does: OnApplicationQuit to every active script.</summary>
		public static void Quit()
		{
			foreach (Component c in s_components.ToList())
				if (!c.m_destroyed && c.gameObject.activeInHierarchy) Call(c, "OnApplicationQuit");
		}

		static List<Component> Live()
		{
			var list = new List<Component>();
			foreach (Component c in s_components.ToList())
			{
				if (c.m_destroyed) { s_components.Remove(c); continue; }
				if (c is MonoBehaviour b && c.m_started && b.enabled && b.gameObject.activeInHierarchy && !b.gameObject.m_asset) list.Add(c);
			}
			return list;
		}

		// as in Unity, a script switched off or deactivated earlier in the same loop is not called
		static bool StillLive(Component c) { return ((Behaviour)c).enabled && c.gameObject.activeInHierarchy; }

		static void StartPending()
		{
			foreach (Component c in s_components.ToList())
			{
				if (c.m_started || c.m_destroyed || !(c is MonoBehaviour b) || !b.enabled || !c.m_awoken || !b.gameObject.activeInHierarchy) continue;
				c.m_started = true;
				Call(c, "Start");
			}
		}

		// ---------- coroutines ----------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_owner = owner, m_method = method, m_routine = routine };
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string method, IEnumerator routine)
		{
			foreach (Coroutine c in s_coroutines)
				if (c.m_owner == (object)owner && (method == null || c.m_method == method) && (routine == null || c.m_routine == routine)) c.m_stopped = true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in s_coroutines.ToList())
			{
				if (co.m_done || co.m_stopped || co.m_owner.m_destroyed || !co.m_owner.gameObject.activeInHierarchy) { co.m_done = true; s_coroutines.Remove(co); continue; }
				if (co.m_wait != null && !co.m_wait()) continue;
				Step(co);
				if (co.m_done) s_coroutines.Remove(co);
			}
		}

		static void Step(Coroutine co)
		{
			co.m_wait = null;
			while (co.m_stack.Count > 0 && !co.m_stopped)
			{
				IEnumerator top = co.m_stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception ex) { ExceptionCount++; Debug.LogException(ex); co.m_done = true; return; }
				if (!moved) { co.m_stack.Pop(); continue; }
				object cur = top.Current;
				int frame = s_frameCount;
				switch (cur)
				{
					case WaitForSeconds w: float until = Time.time + w.m_seconds; co.m_wait = () => Time.time >= until; return;
					case Coroutine c: co.m_wait = () => c.m_done || c.m_stopped; return;
					case IEnumerator e: co.m_stack.Push(e); continue;
					case WWW www: co.m_wait = () => www.isDone; return;
					case AsyncOperation op: co.m_wait = () => op.isDone; return;
					// Any other yielded value waits one frame and resumes in the next frame's
					// coroutine pass after Update, so a WaitForFixedUpdate or WaitForEndOfFrame,
					// if yielded, lands here too, where Unity resumes those after the next physics
					// step and at the end of the frame.
					default: co.m_wait = () => s_frameCount > frame; return;
				}
			}
			co.m_done = true;
		}

		// ---------- Invoke ----------

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			s_invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method) { s_invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method)); }
		internal static bool IsInvoking(MonoBehaviour owner, string method) { return s_invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method)); }

		static void RunInvokes()
		{
			foreach (InvokeEntry i in s_invokes.ToList())
			{
				if (i.owner.m_destroyed) { s_invokes.Remove(i); continue; }
				if (Time.time < i.due || !i.owner.gameObject.activeInHierarchy || !s_invokes.Contains(i)) continue;
				if (i.rate >= 0f) i.due += Math.Max(i.rate, 1e-4f); else s_invokes.Remove(i);
				if (!Call(i.owner, i.method)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
			}
		}

		// ---------- destroy ----------

		internal static void ScheduleDestroy(Object obj, float t) { s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

		static void RunDestroys()
		{
			foreach (var d in s_destroys.ToList())
				if (Time.time >= d.Value) { s_destroys.Remove(d); DestroyNow(d.Key); }
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			if (obj is GameObject go)
			{
				var all = go.transform.Walk(true).ToList();
				foreach (Transform t in all)
					foreach (Component c in t.gameObject.m_components.ToList()) Sleep(c);
				foreach (Transform t in all)
					foreach (Component c in t.gameObject.m_components.ToList())
						if (c.m_awoken && !c.m_destroyed) { c.m_awoken = false; Call(c, "OnDestroy"); }
				go.transform.SetParent(null, false);
				foreach (Transform t in all)
				{
					foreach (Component c in t.gameObject.m_components) c.m_destroyed = true;
					t.gameObject.m_destroyed = true;
				}
			}
			else if (obj is Transform tr) DestroyNow(tr.gameObject);
			else if (obj is Component c)
			{
				Sleep(c);
				if (c.m_awoken) Call(c, "OnDestroy");
				c.m_destroyed = true;
				c.gameObject?.m_components.Remove(c);
			}
			else obj.OnDestroyObject();
		}

		// ---------- scenes ----------

		internal static void RequestLoad(int index) { s_pendingScene = index; }

		internal static int SceneIndex(string name)
		{
			int i = Array.IndexOf(SceneNames, name);
			if (i < 0) Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			return i;
		}

		/// <summary>Loads scene N now: what the host's `load N` does, as Unity's editor plays an open scene.</summary>
		public static void LoadSceneNow(int index)
		{
			foreach (GameObject root in Roots.ToList()) if (!root.m_keepOnLoad) DestroyNow(root);
			s_asyncOps.Clear();
			Application.loadedLevel = index;
			Application.loadedLevelName = index >= 0 && index < SceneNames.Length ? SceneNames[index] : "";
			Time.LevelLoaded();
			BuildScene(() => SceneBuilder?.Invoke(index), () => SceneFilled?.Invoke(index));
			foreach (Component c in s_components.ToList())
				if (!c.m_destroyed && c.gameObject.activeInHierarchy) Call(c, "OnLevelWasLoaded", index, true);
		}

		/// <summary>Builds objects with Awake held back until the inspector fields are filled (and finished).</summary>
		public static void BuildScene(Action build, Action filled = null)
		{
			var deferred = s_deferred = new List<Component>();
			try { build(); }
			finally { s_deferred = null; }
			foreach (Component c in deferred.ToList()) FillFields(c);
			filled?.Invoke();
			foreach (Component c in deferred) if (!c.m_destroyed && c.gameObject.activeInHierarchy) Wake(c);
		}

		internal static AsyncOperation LoadAsync(int index)
		{
			var op = new AsyncOperation { m_scene = index };
			s_asyncOps.Add(op);
			return op;
		}

		static void AdvanceAsync()
		{
			foreach (AsyncOperation op in s_asyncOps.ToList())
			{
				// Progress climbs by a fixed 0.3 a frame and stops at 0.9: from 0 it reads 0.3,
				// 0.6 and 0.9 over three frames, and the scene loads on the fourth frame's pass if
				// allowSceneActivation is set. Unity loads in the background at its own pace and
				// does not step progress like this.
				if (op.progress < 0.9f) { op.progress = Math.Min(0.9f, op.progress + 0.3f); continue; }
				if (!op.allowSceneActivation) continue;
				s_asyncOps.Remove(op);
				LoadSceneNow(op.m_scene);
				op.progress = 1f;
				op.isDone = true;
			}
		}

		// ---------- placeholders ----------

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static IEnumerable<FieldInfo> GameFields(Type type)
		{
			for (Type t = type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		/// <summary>Puts a blank placeholder in each inspector field that no scene file filled.</summary>
		internal static void FillFields(Component c)
		{
			if (c.m_destroyed) return;
			foreach (FieldInfo f in GameFields(c.GetType()))
			{
				if (!Serialized(f) || f.IsDefined(typeof(HideInInspector), false) || f.GetValue(c) != null) continue;
				object v = Placeholder(c, f.FieldType, f.Name);
				if (v != null) f.SetValue(c, v);
			}
		}

		static object Placeholder(Component owner, Type type, string name)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			// Unlike Unity, which leaves an unassigned GameObject, Transform or component field
			// null, these get a new placeholder child named after the field. Strings,
			// one-dimensional arrays, lists and serializable classes get empty values, as Unity's
			// serializer also gives them.
			if (type == typeof(GameObject)) return Child(owner, name).gameObject;
			if (type == typeof(Transform)) return Child(owner, name);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract) return null;
				if (type.Assembly != typeof(Engine).Assembly)
				{
					// A field typed by a game script takes the first live scene component of that
					// type, if there is one, before a new child carrying a new one is made; Unity
					// never assigns such a field on its own.
					Component found = s_components.FirstOrDefault(x => !x.m_destroyed && type.IsInstanceOfType(x));
					if (found != null) return found;
				}
				return Child(owner, name).gameObject.AddComponent(type);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				// Other engine objects with a parameterless constructor get a fresh instance named
				// after the field, where Unity leaves the field null; abstract types, and those
				// without such a constructor, stay null.
				if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
				var o = (Object)Activator.CreateInstance(type, true);
				o.name = name;
				return o;
			}
			if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
				return Activator.CreateInstance(type);
			return null;
		}

		static Transform Child(Component owner, string name)
		{
			var go = new GameObject(name) { m_placeholder = true, m_asset = owner.gameObject.m_asset };
			go.transform.SetParent(owner.transform, false);
			return go.transform;
		}

		/// <summary>A prefab of the host's scene table: an asset outside the scene that carries exactly
		/// these components on this layer; its inspector fields get blank placeholders.</summary>
		public static GameObject Prefab(string name, int layer, params Type[] components)
		{
			s_creatingAsset = true;
			try
			{
				var go = new GameObject(name, components) { layer = layer };
				foreach (Component c in go.m_components.ToList()) FillFields(c);
				return go;
			}
			finally { s_creatingAsset = false; }
		}

		/// <summary>A blank prefab, as Resources.Load gives for content that is not written.</summary>
		internal static GameObject BlankAsset(string name)
		{
			s_creatingAsset = true;
			try { return new GameObject(name) { m_placeholder = true }; }
			finally { s_creatingAsset = false; }
		}

		// ---------- Instantiate ----------

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null) return original.CloneAsset();

			var map = new Dictionary<object, object>();
			var made = new List<Component>();
			Transform root = CloneTree(srcGo.transform, null, map, made);
			root.gameObject.name = srcGo.name + "(Clone)";
			var source = map.ToDictionary(kv => kv.Value, kv => kv.Key);
			foreach (Component c in made) RemapFields((Component)source[c], c, map);
			if (position.HasValue) { root.position = position.Value; root.rotation = rotation.Value; }
			var newObjects = made.Select(c => c.gameObject).Distinct().ToList();
			foreach (GameObject go in newObjects) Register(go);
			foreach (Component c in made) if (!(c is Transform)) s_components.Add(c);
			if (s_deferred != null) s_deferred.AddRange(made);
			else foreach (Component c in made) if (c.gameObject.activeInHierarchy) Wake(c);
			return (Object)map[original];
		}

		static Transform CloneTree(Transform src, Transform parent, Dictionary<object, object> map, List<Component> made)
		{
			GameObject s = src.gameObject;
			var go = new GameObject(true) { name = s.name, layer = s.layer, tag = s.tag, m_activeSelf = s.m_activeSelf, m_placeholder = s.m_placeholder, isStatic = s.isStatic };
			map[s] = go;
			foreach (Component c in s.m_components)
			{
				if (c.m_destroyed) continue;
				Component n;
				if (c is Transform t)
				{
					var nt = new Transform { localPosition = t.localPosition, localRotation = t.localRotation, localScale = t.localScale };
					n = nt;
				}
				else n = (Component)Activator.CreateInstance(c.GetType(), true);
				go.AttachRaw(n);
				map[c] = n;
				made.Add(n);
				if (n is Behaviour nb && c is Behaviour cb && !cb.enabled) { typeof(Behaviour).GetField("m_enabled", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(nb, false); }
			}
			if (parent != null) { go.transform.SetParent(parent, false); }
			foreach (Transform child in src.m_children.ToList()) if (!child.m_destroyed) CloneTree(child, go.transform, map, made);
			return go.transform;
		}

		static void RemapFields(Component src, Component n, Dictionary<object, object> map)
		{
			if (n is Transform) return;
			for (Type t = n.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool stubType = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || !stubType && !Serialized(f)) continue;
					f.SetValue(n, CopyValue(f.GetValue(src), map));
				}
			}
		}

		static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			if (v is Array a)
			{
				var copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in list) copy.Add(CopyValue(x, map));
				return copy;
			}
			// a serializable class of the game is serialized with its owner: the copy gets its own, its references remapped
			Type type = v.GetType();
			if (type.IsClass && type.Assembly != typeof(object).Assembly && type.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = s_memberwiseClone.Invoke(v, null);
				foreach (FieldInfo f in GameFields(type).Where(Serialized)) f.SetValue(copy, CopyValue(f.GetValue(v), map));
				return copy;
			}
			return v;
		}

		internal static IEnumerable<Object> FindAll(Type type)
		{
			// Asking for Object gives only the active GameObjects here, where Unity's
			// FindObjectsOfType also returns components and other loaded objects.
			if (type == typeof(GameObject) || type == typeof(Object))
				return Objects.Where(g => g.activeInHierarchy).Cast<Object>();
			return s_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy && !c.gameObject.m_asset).Cast<Object>().ToList();
		}
	}
}
