// Stand-in for the Unity engine (not Unity): the object model the game's scripts run on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model in memory: GameObjects join a live list unless built as
	/// assets, and keep their Transform in the same component list as their other components.
	/// Lifecycle work such as destruction, activation, enabling, coroutines, invokes and messages
	/// is handed to EngineHost. Destroyed objects compare equal to null through the overloaded
	/// operators and the bool conversion, and scene-wide finds skip inactive objects and destroyed
	/// components. Instantiate goes through Cloner, which copies the hierarchy silently as assets
	/// and maps each original to its copy. It then copies serializable fields, pointing references
	/// inside the hierarchy at the copies, and only after that hands the copy to EngineHost.Adopt.
	/// </summary>
	public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		string objName = "";
		internal bool destroyed;
		public HideFlags hideFlags;

		public virtual string name { get { return objName; } set { objName = value; } }
		public int GetInstanceID() { return id; }
		/// <summary>
		/// Unity writes the full type name with its namespace, such as UnityEngine.GameObject,
		/// while this stub writes only the short type name.
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
		public override int GetHashCode() { return id; }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(b, null)) return !Alive(a);
			if (ReferenceEquals(a, null)) return !Alive(b);
			return false;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		public static void Destroy(Object obj, float t = 0) { if (Alive(obj)) EngineHost.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (Alive(obj)) EngineHost.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			T clone = (T)Instantiate((Object)original);
			GameObjectOf(clone).transform.SetParent(parent, worldPositionStays);
			return clone;
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T clone = (T)Instantiate((Object)original);
			Transform t = GameObjectOf(clone).transform;
			t.position = position;
			t.rotation = rotation;
			return clone;
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			T clone = Instantiate(original, parent, true);
			Transform t = GameObjectOf(clone).transform;
			t.position = position;
			t.rotation = rotation;
			return clone;
		}
		public static Object Instantiate(Object original)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = GameObjectOf(original);
			if (go == null) return original.CloneAsset();
			GameObject copy = Cloner.Clone(go);
			return original is Component ? copy.GetComponent(original.GetType()) : copy;
		}
		static GameObject GameObjectOf(Object o) { return o as GameObject ?? (o as Component)?.gameObject; }
		internal virtual Object CloneAsset()
		{
			return (Object)MemberwiseClone();
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in GameObject.live.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
				}
			}
			return found.ToArray();
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	/// <summary>
	/// The tooltip text is discarded here, whereas Unity's attribute keeps it in a readable tooltip
	/// field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	/// <summary>
	/// The bounds are discarded here, whereas Unity's attribute keeps them in its min and max
	/// fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> live = new List<GameObject>();
		internal static bool buildingAssets;

		/// <summary>Makes objects silently, outside the scene: an asset, or a copy not yet joined.</summary>
		internal static GameObject AsAsset(Func<GameObject> make)
		{
			bool was = buildingAssets;
			buildingAssets = true;
			try { return make(); }
			finally { buildingAssets = was; }
		}
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool self = true, keep, asset;
		public string tag = "Untagged";
		public int layer;
		public bool isStatic;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			asset = buildingAssets;
			tr = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			tr.go = this;
			this.components.Add(tr);
			if (!asset) live.Add(this);
			foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return tr; } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return self && !destroyed && !asset && (tr.parentT == null || tr.parentT.go.activeInHierarchy); } }
		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SetActive(bool value)
		{
			if (self == value) return;
			bool before = activeInHierarchy;
			self = value;
			bool after = activeInHierarchy;
			if (before != after) EngineHost.ActivationChanged(this, after);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			}
			if (type == typeof(RectTransform))
			{
				if (!(tr is RectTransform)) tr.ReplaceWith(new RectTransform());
				return tr;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			EngineHost.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return Walk(includeInactive).SelectMany(g => g.components).FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Walk(includeInactive).SelectMany(g => g.components).Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
		}
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public T GetComponentInParent<T>()
		{
			for (Transform t = tr; t != null; t = t.parentT)
			{
				if (!t.go.activeInHierarchy) continue;
				T c = t.go.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (Transform t = tr; t != null; t = t.parentT)
			{
				if (includeInactive || t.go.activeInHierarchy) list.AddRange(t.go.GetComponents<T>());
			}
			return list.ToArray();
		}

		internal IEnumerable<GameObject> Walk(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy && !asset) yield break;
			yield return this;
			foreach (Transform child in tr.children.ToArray())
			{
				if (!includeInactive && !child.go.self) continue;
				foreach (GameObject g in child.go.Walk(includeInactive)) yield return g;
			}
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!EngineHost.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			foreach (GameObject g in Walk(false).ToArray()) any |= EngineHost.Send(g, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			for (Transform t = tr; t != null; t = t.parentT) any |= EngineHost.Send(t.go, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		// A path (a/b/c) may start at any object; a leading '/' starts it at a root.
		public static GameObject Find(string name)
		{
			bool rootOnly = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject start in live.Where(g => g.name == parts[0] && g.activeInHierarchy && (!rootOnly || g.tr.parentT == null)).ToArray())
			{
				Transform t = parts.Length == 1 ? start.tr : start.tr.Find(parts[1]);
				if (t != null && t.go.activeInHierarchy) return t.go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// This stub has no list of defined tags, so a tag that is not defined gives null here and
		/// an empty array from FindGameObjectsWithTag, unlike Unity, which throws for it.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return live.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return live.Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
		/// <summary>
		/// Unity's primitive also gets a MeshFilter holding the shape's mesh and a matching
		/// collider, but this stub adds only a MeshRenderer, so code that looks for a collider or a
		/// mesh on it finds none.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString(), typeof(MeshRenderer)); }
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.tr; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string tag) { return go.tag == tag; }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return go.GetComponentInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { go.GetComponentsInChildren(includeInactive, result); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return go.GetComponentsInParent<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.BroadcastMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessageUpwards(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool behaviourEnabled = true;
		public bool enabled
		{
			get { return behaviourEnabled; }
			set
			{
				if (behaviourEnabled == value) return;
				behaviourEnabled = value;
				EngineHost.EnabledChanged(this);
			}
		}
		public bool isActiveAndEnabled { get { return behaviourEnabled && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enableCalled;
		public bool useGUILayout = true;

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = EngineHost.FindMethod(GetType(), methodName);
			object result = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return StartCoroutine((IEnumerator)result);
		}
		public void StopCoroutine(Coroutine routine) { EngineHost.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutines(this, c => c.routine == routine); }
		public void StopCoroutine(string methodName) { EngineHost.StopCoroutines(this, c => c.method == methodName); }
		public void StopAllCoroutines() { EngineHost.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { EngineHost.invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { EngineHost.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
		public bool IsInvoking(string methodName) { return EngineHost.invokes.Any(i => i.owner == this && i.method == methodName); }
		public bool IsInvoking() { return EngineHost.invokes.Any(i => i.owner == this); }
		public static void print(object message) { Debug.Log(message); }
	}

	/// <summary>Instantiate: copies a hierarchy and what Unity would serialize, pointing references
	/// inside the copied hierarchy at the copies.</summary>
	static class Cloner
	{
		public static GameObject Clone(GameObject original)
		{
			var map = new Dictionary<Object, Object>();
			GameObject copy = GameObject.AsAsset(() => Copy(original, null, map));
			foreach (var pair in map.ToArray())
			{
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			}
			// The copy joins the scene: Awake/OnEnable run as Unity runs them after a clone.
			EngineHost.Adopt(copy);
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(parent == null ? original.name + "(Clone)" : original.name);
			go.self = original.self;
			go.tag = original.tag;
			go.layer = original.layer;
			map[original] = go;
			if (original.tr is RectTransform) go.tr.ReplaceWith(new RectTransform());
			original.tr.CopyTo(go.tr);
			map[original.tr] = go.tr;
			if (parent != null) go.tr.Attach(parent);
			foreach (Component c in original.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.go = go;
				go.components.Add(nc);
				if (c is Behaviour b) ((Behaviour)nc).behaviourEnabled = b.enabled;
				map[c] = nc;
			}
			foreach (Transform child in original.tr.children) Copy(child.go, go.tr, map);
			return go;
		}

		/// <summary>What loading a scene, prefab or asset gives: serialized fields hold an empty
		/// string, array or list, and a serializable class an instance, never null.</summary>
		internal static void AsLoaded(object o, int depth = 0)
		{
			for (Type t = o.GetType(); t != null && t.Namespace == null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object v = f.GetValue(o);
					Type ft = f.FieldType;
					if (v == null && ft == typeof(string)) f.SetValue(o, "");
					else if (v == null && ft.IsArray && Serialized(ft.GetElementType())) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
					else if (v == null && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && Serialized(ft.GetGenericArguments()[0])) f.SetValue(o, Activator.CreateInstance(ft));
					else if (v == null && depth < 5 && Plain(ft)) f.SetValue(o, New(ft, depth));
					else if (v is Array a && Plain(ft.GetElementType()))
					{
						for (int i = 0; i < a.Length; i++) if (a.GetValue(i) == null) a.SetValue(New(ft.GetElementType(), depth), i);
					}
				}
			}
		}
		// Arrays and lists are serialized only of what Unity serializes.
		static bool Serialized(Type t) { return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || Plain(t); }
		static bool Plain(Type t) { return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null; }
		static object New(Type t, int depth) { object n = Activator.CreateInstance(t); AsLoaded(n, depth + 1); return n; }

		static readonly HashSet<string> engineState = new HashSet<string> { "go", "destroyed", "awoken", "started", "enableCalled" };
		static readonly object skip = new object();

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || engine && engineState.Contains(f.Name)) continue;
					if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object value = CopyValue(f.GetValue(from), f.FieldType, map);
					if (value != skip) f.SetValue(to, value);
				}
			}
		}

		// What Unity serializes: primitives, strings, enums, structs, engine objects, arrays and lists
		// of these, and [Serializable] classes; anything else keeps the copy's own initial value.
		static object CopyValue(object value, Type declared, Dictionary<Object, Object> map)
		{
			if (typeof(Delegate).IsAssignableFrom(declared)) return skip;
			switch (value)
			{
				case null: return declared.IsValueType || declared == typeof(string) || typeof(Object).IsAssignableFrom(declared) ? null : skip;
				case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case string _: return value;
				case Events.UnityEventBase ev: return ev.CopyPersistent(map);
				case Array a:
					Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), a.GetType().GetElementType(), map), i);
					return na;
			}
			Type t = value.GetType();
			if (t.IsValueType) return value;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) nl.Add(CopyValue(item, t.GetGenericArguments()[0], map));
				return nl;
			}
			if (!t.IsDefined(typeof(SerializableAttribute), false)) return skip;
			object copy = Activator.CreateInstance(t, true);
			CopyFields(value, copy, map);
			return copy;
		}
	}
}
