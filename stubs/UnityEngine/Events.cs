// Stand-in for the Unity engine (not Unity): UnityEvent, the EventSystems handler interfaces and
// scene loading.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	/// <summary>Listeners added at run time, and persistent ones (what a scene or prefab wires up,
	/// set by the host with AddPersistentListener): only persistent ones go with Instantiate.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> persistent = new List<Delegate>();
		internal List<Delegate> runtime = new List<Delegate>();
		public void RemoveAllListeners() { runtime.Clear(); }
		public int GetPersistentEventCount() { return persistent.Count; }
		protected void Add(Delegate d) { runtime.Add(d); }
		/// <summary>
		/// This removes a matching persistent listener as well. Unity's RemoveListener affects only
		/// listeners added at run time.
		/// </summary>
		protected void Remove(Delegate d) { runtime.Remove(d); persistent.Remove(d); }
		/// <summary>A persistent listener may take none of the event's arguments, as in Unity.</summary>
		protected void Call(params object[] args)
		{
			foreach (Delegate d in persistent.Concat(runtime).ToArray()) d.DynamicInvoke(args.Take(d.Method.GetParameters().Length).ToArray());
		}
		public void AddPersistentListener(Delegate d) { persistent.Add(d); }

		internal UnityEventBase CopyPersistent(Dictionary<Object, Object> map)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (Delegate d in persistent)
			{
				copy.persistent.Add(d.Target is Object o && map.TryGetValue(o, out Object mapped) ? Delegate.CreateDelegate(d.GetType(), mapped, d.Method) : d);
			}
			return copy;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { Call(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0) { Call(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
		public void Invoke(T0 arg0, T1 arg1) { Call(arg0, arg1); }
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }
		public GameObject currentSelectedGameObject;
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
		/// <summary>
		/// In this stub the pointer is never over UI. Unity returns true while it is over an
		/// event-system object.
		/// </summary>
		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int pointerId) { return false; }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
		public GameObject selectedObject;
		public bool used;
		public void Use() { used = true; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public GameObject pointerPress, pointerEnter, pointerDrag;
		public Vector2 position, delta, pressPosition;
		public int pointerId, clickCount = 1;
		public InputButton button;
	}

	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
		/// <summary>
		/// The name is made from the build index rather than taken from the scene asset, as Unity
		/// does.
		/// </summary>
		public string name { get { return "Scene" + buildIndex; } }
	}

	public static class SceneManager
	{
		internal static int active;
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return EngineHost.QueueScene(sceneBuildIndex); }
		public static void LoadScene(int sceneBuildIndex) { EngineHost.QueueScene(sceneBuildIndex); }
		/// <summary>
		/// This stub unloads nothing and always reports success.
		/// </summary>
		public static bool UnloadScene(int sceneBuildIndex) { return true; }
		public static Scene GetActiveScene() { return new Scene { buildIndex = active }; }
	}
}

namespace UnityEngine.Networking { }
namespace UnityEngine.SocialPlatforms { }
