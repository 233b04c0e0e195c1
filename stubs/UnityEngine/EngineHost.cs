// Stand-in for the game engine's player loop. The host (the start program, the tests) calls Boot,
// registers scene builders, and runs frames; the engine's own messages (Awake, OnEnable, Start,
// FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnLevelWasLoaded), coroutines, Invoke,
// delayed Destroy and scene loads happen here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	/// <summary>
	/// Drives the imitation player loop. Each RunFrame advances the clock and runs pending Start
	/// calls. It then runs one FixedUpdate, physics and WaitForFixedUpdate pass for each whole
	/// fixed step the fixed clock lags behind, followed by Update, the engine's own clocked
	/// components, Invoke timers, coroutines, LateUpdate, render messages, due destroys, any queued
	/// scene load and end-of-frame coroutines, in that order. Messages reach scripts by reflection
	/// through a cached method lookup, and exceptions thrown in them land in Errors instead of
	/// escaping. Boot must run first, because it resets the shared static lists, the clock, input,
	/// physics, the save folder and the preferences.
	/// </summary>
	public static class EngineHost {
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invocations = new List<Invocation>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
		static string pendingScene;
		static AsyncOperation pendingSceneOperation;

		/// <summary>Exceptions the game's code threw inside engine callbacks; the engine logs and goes on.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		/// <summary>The frame step used by RunFrame when none is given.</summary>
		public static float FrameStep = 1f / 30f;

		class Invocation {
			public MonoBehaviour owner; public string method; public float due, repeat;
		}

		/// <summary>Clears every object, the clock, input and scene builders, and points saves at a folder.</summary>
		public static void Boot(string saveFolder) {
			foreach (GameObject go in gameObjects.ToArray()) {
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			gameObjects.Clear(); behaviours.Clear(); coroutines.Clear(); invocations.Clear(); destroyQueue.Clear();
			sceneBuilders.Clear(); sceneOrder.Clear(); pendingScene = null; pendingSceneOperation = null;
			Errors.Clear();
			Time.Reset();
			Input.Reset();
			Physics.Reset();
			Application.Reset(saveFolder);
			PlayerPrefs.Reload();
		}

		/// <summary>Registers what a scene holds; LoadLevel calls the builder after clearing the old scene.</summary>
		public static void RegisterScene(string name, Action builder) {
			sceneBuilders[name] = builder;
			if (!sceneOrder.Contains(name)) sceneOrder.Add(name);
		}

		/// <summary>Loads the first scene at once, as the player does on launch.</summary>
		public static void LoadFirstScene(string name) { LoadScene(name); }

		/// <summary>Runs frames until the condition holds; false when maxFrames ran out first.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames) {
			for (int i = 0; i < maxFrames; i++) {
				if (condition()) return true;
				RunFrame();
			}
			return condition();
		}
		public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }
		public static void RunSeconds(float seconds) { for (float t = 0; t < seconds; t += FrameStep) RunFrame(); }

		/// <summary>Quits: OnApplicationQuit, then the saved preferences are written.</summary>
		public static void Quit() {
			foreach (MonoBehaviour b in behaviours.ToArray()) if (Object.Alive(b)) Call(b, "OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		public static void RunFrame() { RunFrame(FrameStep); }
		public static void RunFrame(float dt) {
			Time.BeginFrame(dt);
			RunStarts();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time) {
				Time.BeginFixed();
				RunStarts();
				Each("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				ResumeCoroutines(c => c.wait is WaitForFixedUpdate);
				Time.EndFixed();
			}
			RunStarts();
			Each("Update");
			// The engine's own parts with a clock (animations, sound sources).
			foreach (Behaviour b in Object.FindObjectsOfType<Behaviour>()) if (b.enabledValue && !(b is MonoBehaviour)) b.EngineUpdate();
			RunInvokes();
			ResumeCoroutines(c => !(c.wait is WaitForEndOfFrame || c.wait is WaitForFixedUpdate) && Ready(c));
			RunStarts();
			Each("LateUpdate");
			// Rendering: with a camera in the scene, scripts on visible renderers hear OnWillRenderObject.
			if (Object.FindObjectOfType(typeof(Camera)) != null) {
				foreach (MonoBehaviour b in behaviours.ToArray()) {
					if (b.started && Runs(b) && b.GetComponent<Renderer>() != null && b.GetComponent<Renderer>().isVisible) Call(b, "OnWillRenderObject", null);
				}
			}
			FlushDestroyed();
			if (pendingScene != null) {
				string scene = pendingScene; AsyncOperation op = pendingSceneOperation;
				pendingScene = null; pendingSceneOperation = null;
				LoadScene(scene);
				if (op != null) op.done = true;
			}
			ResumeCoroutines(c => c.wait is WaitForEndOfFrame);
			FlushDestroyed();
			Input.EndFrame();
		}

		static void RunStarts() {
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (!b.started && Runs(b)) {
					b.started = true;
					object r = Call(b, "Start", null);
					if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r, "Start");
				}
			}
		}
		static bool Runs(MonoBehaviour b) { return Object.Alive(b) && b.enabledValue && b.gameObject.activeInHierarchy; }
		static void Each(string message) {
			foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && Runs(b)) Call(b, message, null);
		}

		// ---- messages ----
		internal static Type FindType(string name) {
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
		}
		internal static MethodInfo FindMethod(Type type, string name) {
			MethodInfo m;
			if (methodCache.TryGetValue((type, name), out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType) {
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			}
			methodCache[(type, name)] = m;
			return m;
		}
		internal static object Call(Component target, string name, object arg) {
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null) return null;
			try {
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { arg });
			} catch (TargetInvocationException e) {
				Report(e.InnerException);
			} catch (ArgumentException e) {
				Report(e);
			}
			return null;
		}
		internal static void Report(Exception e) {
			Errors.Add(e);
			Debug.LogException(e);
		}
		internal static bool Send(GameObject go, string method, object value) {
			bool any = false;
			foreach (Component c in go.components.ToArray()) {
				if (!Object.Alive(c) || c is Transform) continue;
				if (c is Behaviour && !go.activeInHierarchy) continue;
				if (FindMethod(c.GetType(), method) == null) continue;
				any = true;
				object r = Call(c, method, value);
				if (r is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)r, method);
			}
			return any;
		}

		// ---- life cycle ----
		internal static void Created(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) {
				if (c is Behaviour && c.gameObject.activeInHierarchy) ((Behaviour)c).EngineAwake();
				return;
			}
			FillSerialized(b, 0);
			behaviours.Add(b);
			if (b.gameObject.activeInHierarchy) Wake(b);
		}
		// As the engine's serializer does: a script's serialized arrays, lists and plain serializable
		// objects are never null.
		static void FillSerialized(object target, int depth) {
			// The filling stops at depth 7, so nested serializable objects are created only down
			// to depth 6. Unity's serializer goes on to a depth limit of 10.
			for (Type t = target.GetType(); depth < 7 && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(target) != null) continue;
					Type ft = f.FieldType;
					if (ft.IsArray) {
						f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					} else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) {
						f.SetValue(target, Activator.CreateInstance(ft));
					} else if (ft.IsClass && ft.IsSerializable && !ft.IsAbstract && !ft.IsGenericType && !(ft.Namespace ?? "").StartsWith("System") && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null) {
						object value = Activator.CreateInstance(ft);
						FillSerialized(value, depth + 1);
						f.SetValue(target, value);
					}
				}
			}
		}
		static void Wake(MonoBehaviour b) {
			if (!b.awoken) {
				b.awoken = true;
				Call(b, "Awake", null);
			}
			if (b.enabledValue && Object.Alive(b)) Call(b, "OnEnable", null);
		}
		internal static void ActiveChanged(GameObject root, bool nowActive) {
			if (nowActive) foreach (Behaviour b in root.GetComponentsInChildren<Behaviour>()) if (!(b is MonoBehaviour)) b.EngineAwake();
			foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(true)) {
				if (b.gameObject.activeInHierarchy != nowActive) continue;
				if (nowActive) Wake(b);
				else {
					if (b.enabledValue) Call(b, "OnDisable", null);
					StopCoroutines(b, x => true);
				}
			}
		}
		internal static void EnabledChanged(Behaviour c, bool nowEnabled) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			if (nowEnabled) Wake(b);
			else Call(b, "OnDisable", null);
		}
		internal static void QueueDestroy(Object obj, float delay) {
			obj.destroyAt = Time.time + delay;
			if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
		}
		static void FlushDestroyed() {
			foreach (Object o in destroyQueue.ToArray()) {
				if (o.destroyAt <= Time.time) {
					destroyQueue.Remove(o);
					if (Object.Alive(o)) DestroyNow(o);
				}
			}
		}
		internal static void DestroyNow(Object obj) {
			GameObject go = obj as GameObject;
			if (go != null) {
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				bool active = go.activeInHierarchy;
				foreach (Component c in go.components.ToArray()) DestroyComponent(c, active);
				go.destroyed = true;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				gameObjects.Remove(go);
			} else if (obj is Transform) {
				DestroyNow(((Transform)obj).gameObject);
			} else if (obj is Component) {
				Component c = (Component)obj;
				DestroyComponent(c, c.gameObject.activeInHierarchy);
				c.gameObject.components.Remove(c);
			} else {
				obj.destroyed = true;
			}
		}
		static void DestroyComponent(Component c, bool active) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && Object.Alive(b)) {
				if (active && b.enabledValue) Call(b, "OnDisable", null);
				if (b.awoken) Call(b, "OnDestroy", null);
				StopCoroutines(b, x => true);
				CancelInvoke(b, null);
				behaviours.Remove(b);
			}
			c.destroyed = true;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name) {
			Coroutine c = new Coroutine { owner = owner, methodName = name, routine = routine };
			if (routine == null) { c.done = true; return c; }
			c.stack.Push(routine);
			Step(c);
			if (!c.done) coroutines.Add(c);
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which) {
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.owner == (object)owner && which(c)) { c.done = true; coroutines.Remove(c); }
			}
		}
		static bool Ready(Coroutine c) {
			if (c.waitFrame >= Time.frameCount) return false;
			if (c.wait is WaitForSeconds) return Time.time >= c.waitUntil;
			if (c.wait is Coroutine) return ((Coroutine)c.wait).done;
			if (c.wait is AsyncOperation) return ((AsyncOperation)c.wait).done;
			return true;
		}
		static void ResumeCoroutines(Func<Coroutine, bool> which) {
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done) { coroutines.Remove(c); continue; }
				if (!Object.Alive(c.owner)) { c.done = true; coroutines.Remove(c); continue; }
				if (!which(c)) continue;
				Step(c);
				if (c.done) coroutines.Remove(c);
			}
		}
		static void Step(Coroutine c) {
			while (!c.done) {
				IEnumerator top = c.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Report(e);
					c.done = true;
					return;
				}
				if (!more) {
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator) { c.stack.Push((IEnumerator)current); continue; }
				c.wait = current;
				c.waitFrame = Time.frameCount;
				if (current is WaitForSeconds) c.waitUntil = Time.time + ((WaitForSeconds)current).seconds;
				if (current is Coroutine && ((Coroutine)current).done || current is AsyncOperation && ((AsyncOperation)current).done) continue;
				return;
			}
		}

		// ---- Invoke ----
		internal static void Invoke(MonoBehaviour owner, string method, float delay, float repeat) {
			invocations.Add(new Invocation { owner = owner, method = method, due = Time.time + delay, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method) {
			invocations.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}
		internal static bool IsInvoking(MonoBehaviour owner, string method) {
			return invocations.Any(i => i.owner == (object)owner && (method == null || i.method == method));
		}
		static void RunInvokes() {
			foreach (Invocation i in invocations.ToArray()) {
				if (!Object.Alive(i.owner)) { invocations.Remove(i); continue; }
				if (i.due > Time.time || !invocations.Contains(i)) continue;
				if (i.repeat > 0) i.due += i.repeat; else invocations.Remove(i);
				if (i.owner.gameObject.activeInHierarchy) Call(i.owner, i.method, null);
			}
		}

		// ---- scenes ----
		internal static void RequestLoad(string name, AsyncOperation op) {
			pendingScene = name;
			pendingSceneOperation = op;
		}
		static void LoadScene(string name) {
			foreach (GameObject go in gameObjects.ToArray()) {
				if (go.transform.parent == null && !go.keep && Object.Alive(go)) DestroyNow(go);
			}
			Application.SetLevel(name, Math.Max(0, sceneOrder.IndexOf(name)));
			Time.LevelLoaded();
			Action builder;
			if (sceneBuilders.TryGetValue(name, out builder)) builder();
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (Object.Alive(b) && b.gameObject.activeInHierarchy) Call(b, "OnLevelWasLoaded", Application.loadedLevel);
			}
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (source == null) throw new ArgumentException("Instantiate needs a GameObject or Component");
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = CopyTree(source, null, map);
			foreach (KeyValuePair<object, object> pair in map.ToArray()) {
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			}
			copy.name = source.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			if (copy.activeSelf) ActiveChanged(copy, true);
			return original is GameObject ? (Object)copy : (Object)map[original];
		}
		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map) {
			GameObject copy = new GameObject(source.name);
			copy.SetActiveSilently(source.activeSelf);
			copy.tag = source.tag; copy.layer = source.layer;
			Transform t = copy.transform, st = source.transform;
			if (parent != null) { t.SetParent(parent, false); }
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			if (parent == null) { t.position = st.position; t.rotation = st.rotation; }
			map[source] = copy; map[st] = t;
			foreach (Component c in source.components) {
				if (c is Transform || !Object.Alive(c)) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in st.children) CopyTree(child.gameObject, t, map);
			// Behaviours join the loop once the whole tree and its fields are copied.
			foreach (Component c in copy.components) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null) behaviours.Add(b);
			}
			return copy;
		}
		// Copies what the engine serializes: public fields and [SerializeField] ones; the rest keep
		// the values the new object was built with.
		static void CopyFields(object from, object to, Dictionary<object, object> map) {
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
			if (from is Behaviour) ((Behaviour)to).enabledValue = ((Behaviour)from).enabledValue;
		}
		static object Remap(object value, Dictionary<object, object> map) {
			if (value == null) return null;
			object mapped;
			if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
			Array array = value as Array;
			if (array != null) {
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object o in list) copy.Add(Remap(o, map));
				return copy;
			}
			Type type = value.GetType();
			if (type.IsClass && type.IsSerializable && !(value is string) && !(value is Delegate)) {
				object copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, map);
				return copy;
			}
			// A field of a non-serializable class type, such as a delegate or a plain object,
			// comes back here as the same reference, so the clone shares it with the original.
			// Unity does not serialize such fields, so a Unity clone keeps whatever its
			// constructor and field initializers set.
			return value;
		}
	}
}
