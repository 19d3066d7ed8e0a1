// The engine's part of the start: scenes and prefabs are engine assets that are not written, so an
// object is made with its real script and a blank placeholder child for each field the script reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Play
{
	public static class Placeholders
	{
		/// <summary>How many items an array or list field gets where the scene does not say.</summary>
		public static int ArrayLength = 5;

		/// <summary>Components that scripts fetch with GetComponent on their own object.</summary>
		static bool inPrefab;

		static readonly Type[] siblings = { typeof(CanvasGroup), typeof(Animator) };

		/// <summary>Makes a root object holding the script, filled, then activated (Awake runs after
		/// the fields are set, as when Unity loads a scene).</summary>
		public static T Make<T>(string name = null, Transform parent = null, Action<T> setup = null, params Type[] more) where T : Component
		{
			var go = new GameObject(name ?? typeof(T).Name, typeof(RectTransform));
			go.SetActive(false);
			if (parent != null) go.transform.SetParent(parent, false);
			foreach (Type t in more) Add(go, t, 0);
			T c = (T)Add(go, typeof(T), 0);
			setup?.Invoke(c);
			go.SetActive(true);
			return c;
		}

		/// <summary>The child at a path under root (made where missing), with these components.</summary>
		public static GameObject Child(Transform root, string path, params Type[] components)
		{
			Transform t = root;
			foreach (string name in path.Split('/'))
			{
				Transform next = t.Find(name);
				if (next == null)
				{
					next = new GameObject(name, typeof(RectTransform)).transform;
					next.SetParent(t, false);
				}
				t = next;
			}
			foreach (Type c in components) Add(t.gameObject, c, 0);
			return t.gameObject;
		}

		/// <summary>Adds a script, filled, to an object that is not shown yet.</summary>
		public static T With<T>(Component on) where T : Component { return (T)Add(on.gameObject, typeof(T), 0); }

		/// <summary>A prefab: the script on a root with its placeholder children.</summary>
		public static Func<GameObject> Prefab(string name, Type[] types, Action<GameObject> shape)
		{
			return () =>
			{
				var go = new GameObject(name, typeof(RectTransform));
				inPrefab = true;
				try
				{
					foreach (Type t in types) Add(go, t, 0);
					shape(go);
				}
				finally { inPrefab = false; }
				return go;
			};
		}

		static Component Add(GameObject go, Type type, int depth)
		{
			Component c = type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
			if (type.Namespace == null)
			{
				foreach (Type s in siblings) if (go.GetComponent(s) == null) go.AddComponent(s);
				Fill(c, depth);
				EngineHost.AsLoaded(c);
			}
			return c;
		}

		static void Fill(Component c, int depth)
		{
			for (Type t = c.GetType(); t != null && t.Namespace == null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.IsInitOnly) continue;
					object value = f.GetValue(c);
					Type ft = f.FieldType;
					if (value == null && Placeable(ft)) f.SetValue(c, Child(c.transform, f.Name, ft, depth));
					else if (ft.IsArray && Placeable(ft.GetElementType()))
					{
						Array a = value == null || ((Array)value).Length == 0 ? Array.CreateInstance(ft.GetElementType(), ArrayLength) : (Array)value;
						for (int i = 0; i < a.Length; i++) if (a.GetValue(i) == null) a.SetValue(Child(c.transform, f.Name + i, ft.GetElementType(), depth), i);
						f.SetValue(c, a);
					}
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && Placeable(ft.GetGenericArguments()[0]) && (value == null || ((IList)value).Count == 0))
					{
						IList l = (IList)(value ?? Activator.CreateInstance(ft));
						for (int i = 0; i < ArrayLength; i++) l.Add(Child(c.transform, f.Name + i, ft.GetGenericArguments()[0], depth));
						f.SetValue(c, l);
					}
				}
			}
		}

		static bool Placeable(Type t)
		{
			return (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) && !t.IsAbstract && !t.IsInterface;
		}

		static object Child(Transform parent, string name, Type type, int depth)
		{
			var go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent, false);
			if (type == typeof(GameObject)) return go;
			// A script the scene already holds (a camera, a canvas, a controller) is that one; a
			// prefab can't point into a scene.
			if (type.Namespace == null && !inPrefab)
			{
				UnityEngine.Object existing = UnityEngine.Object.FindObjectOfType(type);
				if (existing != null)
				{
					UnityEngine.Object.DestroyImmediate(go);
					return existing;
				}
			}
			// Scripts nested deeper than this stay bare; their own fields are left empty.
			return type.Namespace == null && depth >= 3 ? go.AddComponent(type) : Add(go, type, depth + 1);
		}
	}
}
