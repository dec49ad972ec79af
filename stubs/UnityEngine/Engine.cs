// Stand-in for the engine's player loop: object registry, lifecycle messages, Instantiate, Destroy, scenes, Time and the
// host-side entry (EngineHost) through which the start and the tests build scenes, run frames and set the input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {

	internal static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static List<GameObject> built = new List<GameObject>();
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static bool building, inEndOfFrame;
		internal static int fixedSteps;
		internal static int sceneIndex = -1, pendingScene = -1;
		internal static List<(string name, Action build)> scenes = new List<(string, Action)>();
		internal static List<string> errors = new List<string>();
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal static void Report(Exception e) {
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			errors.Add(e.GetType().Name + ": " + e.Message);
			Debug.LogError(e.ToString());
		}

		internal static void Register(GameObject go) {
			objects.Add(go);
			if (building) built.Add(go);
		}

		// ---- lookup ----
		internal static IEnumerable<Object> Live(Type type) {
			foreach (GameObject go in objects.ToArray()) {
				if (go.destroyed || go.isPrefab || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}
		internal static List<T> Live<T>() where T : Component { return Live(typeof(T)).Cast<T>().ToList(); }

		internal static void Walk(GameObject go, bool includeInactive, Action<GameObject> visit) {
			if (go.destroyed || !includeInactive && !go.activeInHierarchy) return;
			visit(go);
			foreach (Transform child in go.transform.children.ToArray()) Walk(child.gameObject, includeInactive, visit);
		}

		// ---- messages ----
		internal static MethodInfo FindMethod(Type type, string name, object arg) {
			int argc = arg == null ? -1 : 1;
			if (methods.TryGetValue((type, name, argc), out MethodInfo cached)) return cached;
			MethodInfo found = null;
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 || ps.Length == 1 && (arg == null || ps[0].ParameterType.IsInstanceOfType(arg))) {
						if (found == null || ps.Length == 1 && arg != null) found = m;
					}
				}
			}
			methods[(type, name, argc)] = found;
			return found;
		}

		internal static void Call(MonoBehaviour mb, string name, object arg = null) {
			MethodInfo m = FindMethod(mb.GetType(), name, arg);
			if (m == null) return;
			try {
				object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (result is IEnumerator routine && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
			}
			catch (Exception e) { Report(e); }
		}

		/// <summary>Sends a message to every script of the object, enabled or not.</summary>
		internal static void Send(GameObject go, string message, object arg) {
			foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed) Call(mb, message, arg);
		}

		// ---- lifecycle ----
		internal static void Added(Component c) {
			if (c is MonoBehaviour mb) {
				pendingStart.Add(mb);
				if (!building && !c.gameObject.isPrefab && c.gameObject.activeInHierarchy) Wake(mb);
			}
		}

		static void Wake(MonoBehaviour mb) {
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (mb.enabledFlag && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		/// <summary>Awake and OnEnable for every component of a hierarchy that has just become active.</summary>
		internal static void Activate(GameObject root) {
			List<GameObject> gos = new List<GameObject>();
			Walk(root, false, gos.Add);
			foreach (GameObject go in gos)
				foreach (Component c in go.components.ToArray()) {
					if (c.destroyed || !go.activeInHierarchy) continue;
					if (c is MonoBehaviour mb) Wake(mb);
				}
		}

		static void Deactivate(GameObject root) {
			List<GameObject> gos = new List<GameObject>();
			Walk(root, false, gos.Add);
			foreach (GameObject go in gos) {
				foreach (Component c in go.components.ToArray()) {
					if (c is MonoBehaviour mb && mb.awoken && mb.enabledFlag) Call(mb, "OnDisable");
				}
				Coroutines.StopOn(go);
			}
		}

		internal static void SetActive(GameObject go, bool value) {
			if (go.activeSelfFlag == value) return;
			bool live = !go.isPrefab && !building && !go.destroyed;
			if (!value && live && go.activeInHierarchy) Deactivate(go);
			go.activeSelfFlag = value;
			if (value && live && go.activeInHierarchy) Activate(go);
		}

		internal static void SetEnabled(Behaviour b, bool value) {
			if (b.enabledFlag == value) return;
			b.enabledFlag = value;
			if (b.gameObject.isPrefab || building || !b.gameObject.activeInHierarchy) return;
			if (b is MonoBehaviour mb && mb.awoken) Call(mb, value ? "OnEnable" : "OnDisable");
		}

		internal static RectTransform MakeRect(GameObject go) {
			Transform old = go.transformComponent;
			if (old is RectTransform r) return r;
			RectTransform rt = new RectTransform();
			go.components[go.components.IndexOf(old)] = rt;
			rt.owner = go;
			rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
			foreach (Transform child in old.children) { child.parentTransform = rt; rt.children.Add(child); }
			if (old.parentTransform != null) {
				List<Transform> siblings = old.parentTransform.children;
				siblings[siblings.IndexOf(old)] = rt;
				rt.parentTransform = old.parentTransform;
			}
			go.transformComponent = rt;
			return rt;
		}

		// ---- destroy ----
		internal static void Destroy(Object obj) {
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			pendingDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj) {
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject go) {
				if (go.activeInHierarchy && !go.isPrefab) Deactivate(go);
				List<GameObject> gos = new List<GameObject>();
				Walk(go, true, gos.Add);
				foreach (GameObject g in gos)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
				foreach (GameObject g in gos) {
					g.destroyed = true;
					foreach (Component c in g.components) c.destroyed = true;
					Coroutines.StopOn(g);
				}
				go.transform.parentTransform?.children.Remove(go.transform);
				objects.RemoveAll(o => o.destroyed);
			}
			else if (obj is Component c && !(c is Transform)) {
				if (c is MonoBehaviour mb && mb.awoken) {
					if (mb.enabledFlag && c.gameObject.activeInHierarchy) Call(mb, "OnDisable");
					Call(mb, "OnDestroy");
					Coroutines.Stop(mb, r => true);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		// ---- instantiate ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, map);
			copy.name = source.name + "(Clone)";
			if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
			foreach (Object o in map.Values) if (o is Component c && !(c is Transform)) Remap(c, map);
			foreach (Object o in map.Values) if (o is MonoBehaviour mb) pendingStart.Add(mb);
			if (!building && copy.activeInHierarchy) Activate(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			go.layer = source.layer; go.tag = source.tag; go.activeSelfFlag = source.activeSelfFlag;
			map[source] = go;
			Transform st = source.transform, t = go.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			if (st is RectTransform sr) ((RectTransform)t).sizeDelta = sr.sizeDelta;
			map[st] = t;
			foreach (Component c in source.components) {
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)MemberwiseCopy(c);
				cc.owner = go;
				if (cc is MonoBehaviour mb) { mb.awoken = false; mb.started = false; }
				go.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in st.children) CopyTree(child.gameObject, map).transform.SetParent(t, false);
			return go;
		}

		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static object MemberwiseCopy(object o) {
			Object copy = (Object)memberwise.Invoke(o, null);
			copy.id = Object.NewId();
			return copy;
		}

		/// <summary>Fields of the copy that pointed inside the original now point at the matching copies; arrays and lists are copied.</summary>
		static void Remap(Component c, Dictionary<Object, Object> map) {
			for (Type t = c.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object v = f.GetValue(c);
					if (v is Object o) { if (map.TryGetValue(o, out Object m)) f.SetValue(c, m); }
					else if (v is Events.UnityEventBase ue) f.SetValue(c, ue.Clone());
					else if (v is Array a) {
						Array na = (Array)a.Clone();
						for (int i = 0; i < na.Length; i++) if (na.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) na.SetValue(m, i);
						f.SetValue(c, na);
					}
					else if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
						IList nl = (IList)Activator.CreateInstance(v.GetType());
						foreach (object e in l) nl.Add(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e);
						f.SetValue(c, nl);
					}
				}
			}
		}

		// ---- frame ----
		static IEnumerable<MonoBehaviour> Running() {
			foreach (GameObject go in objects.ToArray()) {
				if (go.destroyed || go.isPrefab || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb && mb.started && mb.enabledFlag && !mb.destroyed && mb.awoken) yield return mb;
			}
		}

		static void Broadcast(string message) {
			foreach (MonoBehaviour mb in Running().ToArray()) if (mb.isActiveAndEnabled && !mb.destroyed) Call(mb, message);
		}

		static void RunStarts() {
			foreach (MonoBehaviour mb in pendingStart.ToArray()) {
				if (mb.destroyed || mb.gameObject.isPrefab) { pendingStart.Remove(mb); continue; }
				if (!mb.awoken || !mb.isActiveAndEnabled) continue;
				pendingStart.Remove(mb);
				mb.started = true;
				Call(mb, "Start");
			}
		}

		internal static void Frame() {
			// Each frame advances the clock by a fixed 1/targetFrameRate seconds, with 30 fps when
			// the rate is unset or not positive (1/30 ≈ 0.0333 s). Unity instead measures the real
			// time elapsed between frames.
			float dt = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
			Input.NewFrame();
			if (Time.frameCount > 0) Time.time += dt;
			Time.frameCount++;
			Time.deltaTime = dt;
			// A load asked for in the last frame (or between frames) completes before this frame's scripts run.
			if (pendingScene >= 0) LoadNow(pendingScene);
			RunStarts();
			float frameTime = Time.time;
			while (Time.fixedTime + Time.fixedDeltaTime <= frameTime + 1e-4f) {
				Time.fixedTime += Time.fixedDeltaTime;
				Time.time = Time.fixedTime;
				Time.deltaTime = Time.fixedDeltaTime;
				fixedSteps++;
				Broadcast("FixedUpdate");
				PhysicsWorld.Step(Time.fixedDeltaTime);
				Coroutines.Resume(Coroutines.Wait.Fixed);
			}
			Time.time = frameTime;
			Time.deltaTime = dt;
			RunStarts();
			Broadcast("Update");
			Advertisements.Advertisement.Step();
			Purchasing.UnityPurchasing.Step();
			Coroutines.Resume(Coroutines.Wait.Frame);
			Broadcast("LateUpdate");
			PhysicsWorld.Visibility();
			// OnGUI is sent once per frame here, while Unity may call it several times in one
			// frame, once for each GUI event such as layout and repaint.
			Broadcast("OnGUI");
			inEndOfFrame = true;
			Coroutines.Resume(Coroutines.Wait.EndOfFrame);
			inEndOfFrame = false;
			foreach (Object d in pendingDestroy.ToArray()) {
				pendingDestroy.Remove(d);
				DestroyNow(d);
			}
		}

		internal static void LoadNow(int index) {
			pendingScene = -1;
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && !go.isPrefab && go.transform.parentTransform == null && !go.kept) DestroyNow(go);
			pendingDestroy.RemoveAll(d => d.destroyed);
			sceneIndex = index;
			building = true;
			built.Clear();
			try { scenes[index].build(); }
			catch (Exception e) { Report(e); }
			finally { building = false; }
			foreach (GameObject go in built.ToArray())
				if (!go.destroyed && !go.isPrefab && go.activeSelfFlag && go.transform.parentTransform == null) Activate(go);
			built.Clear();
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && !go.isPrefab && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnLevelWasLoaded", index);
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedTime { get; internal set; }
		/// <summary>
		/// The fixed step is read-only here and always 0.02 s, whereas Unity lets scripts assign
		/// Time.fixedDeltaTime.
		/// </summary>
		public static float fixedDeltaTime { get; } = 0.02f;
		public static int frameCount { get; internal set; }
	}

	public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }

	public static class Application {
		public static int targetFrameRate { get; set; } = 30;
		/// <summary>
		/// The platform is always LinuxPlayer in this stub, while Unity reports the platform the
		/// player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		internal static bool quitting;
		/// <summary>
		/// Quit only raises a flag, which EngineHost.Run and QuitRequested read; the Unity player
		/// shuts down instead.
		/// </summary>
		public static void Quit() { quitting = true; }
	}

	public static class Screen {
		/// <summary>
		/// The screen size is fixed at 1280 by 720 here, unlike Unity, which reports the current
		/// resolution of the display or window.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public struct LayerMask {
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Ship", "LandingPad", "IonCloud", "EnemyProjectile", "MeteorShower" };
		/// <summary>
		/// Layer names come from a fixed table in this stub rather than from the project's layer
		/// settings. As in Unity, a name that is not found gives -1.
		/// </summary>
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}

	/// <summary>A bundle of named assets; the start loads none (it builds the assets in code), so a bundle holds nothing.</summary>
	public class AssetBundle : Object {
		public string[] GetAllAssetNames() { return new string[0]; }
		public T LoadAsset<T>(string assetName) where T : Object { return null; }
	}

	/// <summary>The host's side of the stand-in: what the engine itself does for the game, driven by the start and the tests.</summary>
	public static class EngineHost {
		public static void RegisterScene(string name, Action build) { Engine.scenes.Add((name, build)); }

		/// <summary>Launches with a scene: it loads, starts and runs its first frame, as the engine does.</summary>
		public static void Boot(int index) {
			Engine.pendingScene = index;
			Engine.Frame();
		}

		public static void Frame() { Engine.Frame(); }
		public static void Run(float seconds) {
			int frames = Mathf.RoundToInt(seconds * (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30));
			for (int i = 0; i < frames && !Application.quitting; i++) Engine.Frame();
		}

		/// <summary>Turns an object built in code into a prefab asset: outside every scene, never updated, kept across loads.</summary>
		public static T MakePrefab<T>(T root) where T : Object {
			GameObject go = root as GameObject ?? (root as Component).gameObject;
			go.transform.root.gameObject.prefabRoot = true;
			Engine.Walk(go, true, g => Engine.built.Remove(g));
			return root;
		}

		public static bool QuitRequested { get { return Application.quitting; } }
		public static IList<string> Errors { get { return Engine.errors; } }

		public static void SetKey(string name, bool held) { Input.SetKey(name, held); }
		public static void SetTouches(params Touch[] touches) { Input.SetTouches(touches); }
		public static void SetJoysticks(params string[] names) { Input.SetJoysticks(names); }

		/// <summary>Drops every object, prefab, scene and clock so a new run starts from nothing.</summary>
		public static void Reset() {
			foreach (GameObject go in Engine.objects.ToArray()) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			Engine.objects.Clear(); Engine.pendingStart.Clear(); Engine.pendingDestroy.Clear(); Engine.scenes.Clear();
			Engine.errors.Clear(); Coroutines.all.Clear();
			Engine.sceneIndex = -1; Engine.pendingScene = -1;
			Time.time = 0; Time.fixedTime = 0; Time.frameCount = 0; Time.deltaTime = 0;
			Application.targetFrameRate = 30; Application.quitting = false;
			Input.SetTouches(new Touch[0]); Input.SetJoysticks(new string[0]); Input.ReleaseKeys();
			PlayerPrefs.Reload();
		}
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager {
		public static Scene GetActiveScene() {
			int i = Engine.sceneIndex;
			return new Scene { buildIndex = i, name = i >= 0 ? Engine.scenes[i].name : "" };
		}
		public static void LoadScene(int sceneBuildIndex) { Engine.pendingScene = sceneBuildIndex; }
		public static void LoadScene(string sceneName) {
			int i = Engine.scenes.FindIndex(s => s.name == sceneName);
			if (i < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
			else Engine.pendingScene = i;
		}
	}
}
