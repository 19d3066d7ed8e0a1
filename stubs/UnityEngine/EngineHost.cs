// Stand-in for the Unity engine (not Unity): the player loop that a host (Play, the tests) drives,
// MonoBehaviour messages in Unity's order, coroutines, Invoke, Destroy and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly List<Task> io = new List<Task>();
		static readonly List<KeyValuePair<int, AsyncOperation>> sceneLoads = new List<KeyValuePair<int, AsyncOperation>>();
		static readonly List<Animator> animating = new List<Animator>();
		internal static bool endOfFrame;

		/// <summary>The folder that stands for Assets/Resources (default: Resources beside the program).</summary>
		public static string ResourcesPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

		public static void RegisterScene(int index, Action build) { scenes[index] = build; }

		/// <summary>Gives a script's serialized fields what loading it from a scene would.</summary>
		public static void AsLoaded(Component script) { Cloner.AsLoaded(script); }

		/// <summary>What a prefab asset holds: built once, when Resources first loads it; its scripts
		/// run only in the copies that Instantiate makes.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; prefabs.Remove(path); }

		internal static GameObject LoadPrefab(string path)
		{
			if (prefabs.TryGetValue(path, out GameObject go) && go != null) return go;
			if (!prefabBuilders.TryGetValue(path, out Func<GameObject> build)) return null;
			go = GameObject.AsAsset(build);
			go.name = path.Substring(path.LastIndexOf('/') + 1);
			return prefabs[path] = go;
		}

		/// <summary>Destroys every object and forgets all state, then sets the data folders.</summary>
		public static void Reset(string persistentDataPath, string dataPath)
		{
			foreach (GameObject go in GameObject.live.ToArray()) DestroyNow(go);
			behaviours.Clear(); coroutines.Clear(); invokes.Clear(); animating.Clear(); Rigidbody.all.Clear(); destroyQueue.Clear(); sceneLoads.Clear();
			prefabs.Clear(); prefabBuilders.Clear(); scenes.Clear();
			lock (io) io.Clear();
			Application.persistentDataPath = persistentDataPath;
			Application.dataPath = dataPath;
			System.IO.Directory.CreateDirectory(persistentDataPath);
			Application.quitting = false;
			Application.mainThread = Environment.CurrentManagedThreadId;
			PlayerPrefs.Reload();
			Time.Reset();
			Input.Reset();
		}

		/// <summary>Work that runs outside the loop (HTTP, sockets): while any is pending, a frame
		/// takes at least its time step of real time, so the game's timers never outrun it.</summary>
		internal static void Track(Task task) { lock (io) io.Add(task); }

		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !done(); i++) Frame();
			return done();
		}

		public static void Frame()
		{
			Task[] pending;
			lock (io) { io.RemoveAll(t => t.IsCompleted); pending = io.ToArray(); }
			if (pending.Length > 0) Task.WaitAny(pending, (int)(Time.step * 1000));
			Time.Advance();
			foreach (var load in sceneLoads.ToArray()) { sceneLoads.Remove(load); LoadScene(load.Key, load.Value); }
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.started && b.awoken && b.isActiveAndEnabled && !b.destroyed)
				{
					b.started = true;
					if (Call(b, "Start", null) is IEnumerator routine) b.StartCoroutine(routine);
				}
			}
			// Fixed steps catch up with the frame's time, before Update, as in Unity.
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-4f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Each("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Each("Update");
			foreach (Invocation inv in invokes.ToArray())
			{
				if (Time.time < inv.due || !invokes.Contains(inv)) continue;
				if (inv.repeat < 0) invokes.Remove(inv); else inv.due += Math.Max(inv.repeat, Time.step);
				if (inv.owner.isActiveAndEnabled) Call(inv.owner, inv.method, null);
			}
			RunCoroutines();
			Animate();
			Each("LateUpdate");
			endOfFrame = true;
			RunCoroutines();
			endOfFrame = false;
			Input.EndFrame();
			foreach (var d in destroyQueue.ToArray())
			{
				if (Time.time + 1e-4f < d.Value) continue;
				destroyQueue.Remove(d);
				if (d.Key) DestroyNow(d.Key);
			}
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, message, null);
			}
		}

		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour b in behaviours.ToArray()) if (b.awoken && !b.destroyed) Call(b, "OnApplicationPause", new object[] { paused });
		}

		/// <summary>A player's click on an object: its Button or Toggle, then its click handlers.</summary>
		public static void Click(GameObject go)
		{
			// Handlers are looked up only on the clicked object itself. Unity's event system
			// instead passes a pointer event up to the nearest parent that has a handler for it.
			if (!go.activeInHierarchy) throw new InvalidOperationException(go.name + " is not shown, so it can't be clicked");
			Selectable s = go.GetComponent<Selectable>();
			if (s != null && !s.IsInteractable()) return;
			var data = new PointerEventData(EventSystem.current) { pointerPress = go, position = Input.mousePosition };
			foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
			foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
			foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
		}

		// ---- messages ----

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			}
			return methods[(type, name)] = m;
		}

		internal static object Call(MonoBehaviour b, string name, object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), name);
			if (m == null) return null;
			try
			{
				int n = m.GetParameters().Length;
				return m.Invoke(b, n == 0 ? null : args ?? new object[n]);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			bool any = false;
			foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
			{
				MethodInfo m = FindMethod(b.GetType(), name);
				if (m == null) continue;
				any = true;
				// A message to a coroutine starts it, as in Unity.
				if (Call(b, name, new[] { value }) is IEnumerator routine) b.StartCoroutine(routine);
			}
			return any;
		}

		// ---- lifecycle ----

		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour b)) return;
			behaviours.Add(b);
			if (c.go.activeInHierarchy) Wake(b);
		}

		static void Wake(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake", null);
			}
			if (b.enabled && !b.enableCalled && !b.destroyed && b.go.activeInHierarchy)
			{
				b.enableCalled = true;
				Call(b, "OnEnable", null);
			}
		}

		static void Sleep(MonoBehaviour b)
		{
			if (!b.enableCalled) return;
			b.enableCalled = false;
			Call(b, "OnDisable", null);
		}

		internal static void ActivationChanged(GameObject root, bool active)
		{
			foreach (GameObject g in Subtree(root).ToArray())
			{
				if (g.destroyed || g.activeInHierarchy != active) continue;
				if (active) foreach (Animator a in g.components.OfType<Animator>()) Playing(a);
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
				{
					if (active) Wake(b);
					else
					{
						Sleep(b);
						StopCoroutines(b, c => true);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			if (behaviour is Animator a) Playing(a);
			if (!(behaviour is MonoBehaviour b) || !b.go.activeInHierarchy) return;
			if (b.enabled) Wake(b); else Sleep(b);
		}

		// An Instantiate copy was built silently; now it joins the scene.
		internal static void Adopt(GameObject copy)
		{
			foreach (GameObject g in Subtree(copy).ToArray())
			{
				g.asset = false;
				GameObject.live.Add(g);
			}
			foreach (GameObject g in Subtree(copy).ToArray())
			{
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
				{
					behaviours.Add(b);
					if (g.activeInHierarchy) Wake(b);
				}
			}
		}

		static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (Transform c in go.tr.children.ToArray()) foreach (GameObject g in Subtree(c.go)) yield return g;
		}

		// An animator that starts playing runs its clips at once: their events fire in the next
		// animation update.
		static void Playing(Animator a)
		{
			if (a.runtimeAnimatorController != null && a.isActiveAndEnabled && !animating.Contains(a)) animating.Add(a);
		}

		static void Animate()
		{
			foreach (Animator a in animating.ToArray())
			{
				animating.Remove(a);
				if (!a.isActiveAndEnabled || a.destroyed) continue;
				// An event's function always gets the event's string parameter. Unity passes the
				// float, int, string or object parameter that matches the function's signature.
				// Events also fire once per start of play, not again when a clip loops.
				foreach (AnimationClip clip in a.runtimeAnimatorController.animationClips)
					foreach (AnimationEvent e in clip.events) Send(a.go, e.functionName, e.stringParameter);
			}
		}

		internal static void ScheduleDestroy(Object obj, float t) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

		/// <summary>
		/// A Transform passed here is only flagged destroyed and stays on its object. Unity refuses
		/// to destroy a Transform and logs an error.
		/// </summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) ActivationChanged(go, false);
				foreach (GameObject g in Subtree(go).Reverse().ToArray())
				{
					foreach (Component c in g.components.ToArray()) Remove(c);
					g.destroyed = true;
					GameObject.live.Remove(g);
				}
				go.tr.Attach(null);
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour b && b.go.activeInHierarchy) Sleep(b);
				Remove(c);
				c.go.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void Remove(Component c)
		{
			if (c is MonoBehaviour b)
			{
				StopCoroutines(b, x => true);
				invokes.RemoveAll(i => i.owner == b);
				if (b.awoken) Call(b, "OnDestroy", null);
				behaviours.Remove(b);
			}
			c.destroyed = true;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, method = MethodName(routine) };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static string MethodName(IEnumerator routine)
		{
			string n = routine.GetType().Name;
			return n.StartsWith("<") ? n.Substring(1, n.IndexOf('>') - 1) : n;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == owner && which(c)).ToArray()) Finish(c);
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
			if (c.child != null && !c.child.done) Finish(c.child);
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				for (int n = 0; n < 100 && !c.done && Ready(c); n++) Step(c);
			}
		}

		static bool Ready(Coroutine c)
		{
			switch (c.wait)
			{
				case WaitForEndOfFrame _: return endOfFrame;
				case WaitForSeconds w: return Time.time + 1e-4f >= c.since + w.seconds;
				case Coroutine child: return child.done;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction y: return !y.keepWaiting;
				default: return Time.frameCount > c.frame;
			}
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more || c.done)
			{
				Finish(c);
				return;
			}
			c.wait = c.routine.Current;
			c.frame = Time.frameCount;
			c.since = Time.time;
			if (c.wait is IEnumerator nested && !(nested is CustomYieldInstruction))
			{
				c.child = new Coroutine { owner = c.owner, routine = nested, method = MethodName(nested) };
				coroutines.Add(c.child);
				c.wait = c.child;
				Step(c.child);
			}
		}

		// ---- Invoke ----

		internal class Invocation { public MonoBehaviour owner; public string method; public float due, repeat; }

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + time, repeat = repeat });
		}

		// ---- scenes ----

		internal static AsyncOperation QueueScene(int index)
		{
			var op = new AsyncOperation();
			sceneLoads.Add(new KeyValuePair<int, AsyncOperation>(index, op));
			return op;
		}

		static void LoadScene(int index, AsyncOperation op)
		{
			foreach (GameObject go in GameObject.live.Where(g => g.tr.parentT == null && !g.keep).ToArray()) DestroyNow(go);
			if (scenes.TryGetValue(index, out Action build)) build();
			else Debug.LogError("Scene " + index + " couldn't be loaded: no builder is registered");
			SceneManagement.SceneManager.active = index;
			foreach (MonoBehaviour b in behaviours.ToArray()) if (b.awoken && !b.destroyed) Call(b, "OnLevelWasLoaded", new object[] { index });
			op.Complete();
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal object wait;
		internal Coroutine child;
		internal int frame;
		internal float since;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		bool done;
		public bool isDone { get { return done; } }
		/// <summary>
		/// Progress jumps straight from 0 to 1 when the load completes. Unity reports progress in
		/// steps and holds it at 0.9 while activation is held back.
		/// </summary>
		public float progress { get { return done ? 1 : 0; } }
		/// <summary>
		/// In this stub the flag is ignored, so a queued scene always activates on the next frame.
		/// In Unity, false stops the load short of activation.
		/// </summary>
		public bool allowSceneActivation = true;
		public int priority;
		internal void Complete() { done = true; }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
