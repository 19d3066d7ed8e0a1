// Stand-in for the Unity engine (not Unity): cameras, renderers, animation, particles, sound,
// physics and the Android bridge. They keep the state scripts set and read; nothing is drawn or
// played, animations and particles end at once, and a ray hits nothing (there are no meshes).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public sealed class Camera : Behaviour
	{
		/// <summary>
		/// Falls back to any camera when none is tagged MainCamera; Unity returns null then.
		/// </summary>
		public static Camera main { get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>() ?? FindObjectOfType<Camera>(); } }
		public float fieldOfView = 60, orthographicSize = 5, nearClipPlane = 0.3f, farClipPlane = 1000, depth;
		public bool orthographic;
		public int cullingMask = -1;
		public Color backgroundColor;
		public CameraClearFlags clearFlags;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = transform.InverseTransformPoint(p);
			float h = orthographic ? orthographicSize : Mathf.Max(v.z, 1e-4f) * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			return new Vector3((v.x / (h * aspect) + 1) * Screen.width / 2, (v.y / h + 1) * Screen.height / 2, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = orthographic ? orthographicSize : p.z * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			return transform.TransformPoint(new Vector3((p.x * 2 / Screen.width - 1) * h * aspect, (p.y * 2 / Screen.height - 1) * h, p.z));
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 s = WorldToScreenPoint(p);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 far = ScreenToWorldPoint(new Vector3(p.x, p.y, farClipPlane));
			return new Ray(transform.position, far - transform.position);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		/// <summary>
		/// The same object as material; in Unity, reading material makes a per-renderer copy while
		/// sharedMaterial doesn't.
		/// </summary>
		public Material sharedMaterial { get { return material; } set { material = value; } }
		/// <summary>
		/// One slot only: the getter wraps material, and the setter keeps the first element, or
		/// null for an empty array.
		/// </summary>
		public Material[] materials { get { return new[] { material }; } set { material = value.Length > 0 ? value[0] : null; } }
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
		public int sortingOrder, lightmapIndex = -1;
		public Vector4 lightmapScaleOffset;
		/// <summary>
		/// Enabled and active counts as visible; Unity means seen by some camera.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class MeshFilter : Component { public Mesh mesh, sharedMesh; }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
		public Font font;
	}

	public struct AnimatorStateInfo
	{
		internal int hash;
		internal float time;
		public float normalizedTime { get { return time; } }
		public float length { get { return 1; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == hash; }
		public int shortNameHash { get { return hash; } }
	}

	/// <summary>State machines are not run: a played or triggered state counts as finished.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		int state;
		public float speed = 1;
		public bool applyRootMotion;
		public RuntimeAnimatorController runtimeAnimatorController;
		public static int StringToHash(string name) { return name.GetHashCode(); }
		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters.Remove(name); }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) ? (int)v : 0; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) ? (float)v : 0; }
		public void Play(string stateName, int layer = -1, float normalizedTime = 0) { state = StringToHash(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = 0) { Play(stateName); }
		public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = 0) { state = stateNameHash; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { hash = state, time = 1 }; }
	}

	public class AnimationClip : Object
	{
		public float frameRate = 30;
		public float length = 1;
		public AnimationEvent[] events = new AnimationEvent[0];
		public void AddEvent(AnimationEvent evt) { Array.Resize(ref events, events.Length + 1); events[events.Length - 1] = evt; }
	}

	public class AnimationEvent { public string functionName, stringParameter; public float time; }

	public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips = new AnimationClip[0]; }

	public class AnimationState
	{
		public string name;
		public float speed = 1, normalizedTime = 1, time, weight;
		public AnimationClip clip = new AnimationClip();
		public float length { get { return clip.length; } }
		public bool enabled;
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public AnimationState this[string name]
		{
			get
			{
				if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState { name = name };
				return s;
			}
		}
		public bool Play() { return true; }
		public bool Play(string animation) { this[animation].normalizedTime = 1; return true; }
		public void Stop() { }
		public void Stop(string name) { }
		public bool IsPlaying(string name) { return false; }
		public bool isPlaying { get { return false; } }
		public void CrossFade(string animation) { Play(animation); }
		public IEnumerator GetEnumerator() { return states.Values.GetEnumerator(); }
	}

	public class ParticleSystem : Component
	{
		public struct EmissionModule { public bool enabled { get; set; } }
		public struct MainModule { public bool loop { get; set; } public float simulationSpeed { get; set; } }
		public float playbackSpeed = 1, duration = 1, startDelay, startLifetime = 1;
		public bool loop, playOnAwake = true;
		public bool isPlaying { get { return false; } }
		public bool isStopped { get { return true; } }
		public EmissionModule emission { get { return new EmissionModule(); } }
		public MainModule main { get { return new MainModule(); } }
		public void Play() { }
		public void Play(bool withChildren) { }
		public void Stop() { }
		public void Stop(bool withChildren) { }
		public void Pause() { }
		public void Clear() { }
		public void Simulate(float t) { }
		public bool IsAlive() { return false; }
		public bool IsAlive(bool withChildren) { return false; }
	}

	/// <summary>The legacy particle emitter.</summary>
	public class EllipsoidParticleEmitter : Component
	{
		public bool emit = true;
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, time;
		public bool loop, mute, playOnAwake = true;
		bool playing;
		public bool isPlaying { get { return playing; } }
		/// <summary>
		/// isPlaying turns true only for a looping clip, so a one-shot clip reads as finished at
		/// once; in Unity it stays true while the clip plays.
		/// </summary>
		public void Play() { playing = clip != null && loop; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public void UnPause() { playing = clip != null && loop; }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume = 1;
		public static bool pause;
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class BoxCollider : Collider { public Vector3 center, size = Vector3.one; }
	public class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; }
	public class MeshCollider : Collider { }

	public sealed class Rigidbody : Component
	{
		internal static readonly List<Rigidbody> all = new List<Rigidbody>();
		public Rigidbody() { all.Add(this); }
		public bool useGravity = true, isKinematic;
		public Vector3 velocity, angularVelocity;
		public float mass = 1, drag, angularDrag = 0.05f;
		/// <summary>
		/// Changes velocity at once, as one fixed step of force; Unity applies it at the next
		/// physics step.
		/// </summary>
		public void AddForce(Vector3 force) { velocity += force * Time.fixedDeltaTime / mass; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return new RaycastHit[0]; }
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		// A physics step: bodies move with their velocity; where a moving body's collider comes to
		// meet another (by their bounds) and one is a trigger, both get OnTriggerEnter.
		internal static void Step(float dt)
		{
			Rigidbody.all.RemoveAll(b => b.destroyed);
			Collider[] colliders = null;
			foreach (Rigidbody b in Rigidbody.all.ToArray())
			{
				if (b.isKinematic || b.go.asset || !b.go.activeInHierarchy) continue;
				if (b.useGravity) b.velocity += gravity * dt;
				b.transform.position += b.velocity * dt;
				foreach (Collider c in b.GetComponents<Collider>())
				{
					if (!c.enabled) continue;
					foreach (Collider o in colliders = colliders ?? Object.FindObjectsOfType<Collider>())
					{
						if (o.go == b.go || o.destroyed || !o.enabled || !o.go.activeInHierarchy || !(c.isTrigger || o.isTrigger)) continue;
						Bounds x = c.bounds, y = o.bounds;
						bool meet = Mathf.Abs(x.center.x - y.center.x) <= x.extents.x + y.extents.x && Mathf.Abs(x.center.y - y.center.y) <= x.extents.y + y.extents.y
							&& Mathf.Abs(x.center.z - y.center.z) <= x.extents.z + y.extents.z;
						// A pair that stops touching is only forgotten; Unity would send
						// OnTriggerExit here, and it also sends OnTriggerStay, which this stub
						// never does.
						if (!meet) touching.Remove((c, o));
						else if (touching.Add((c, o)))
						{
							EngineHost.Send(b.go, "OnTriggerEnter", o);
							EngineHost.Send(o.go, "OnTriggerEnter", c);
						}
					}
				}
			}
		}
	}

	/// <summary>The Android Java bridge exists for the compile; the scripts call it only on Android.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { throw new PlatformNotSupportedException("AndroidJavaObject is only on Android"); }
		protected AndroidJavaObject() { }
		public void Call(string methodName, params object[] args) { throw new PlatformNotSupportedException(); }
		public T Call<T>(string methodName, params object[] args) { throw new PlatformNotSupportedException(); }
		public void CallStatic(string methodName, params object[] args) { throw new PlatformNotSupportedException(); }
		public T CallStatic<T>(string methodName, params object[] args) { throw new PlatformNotSupportedException(); }
		public T Get<T>(string fieldName) { throw new PlatformNotSupportedException(); }
		public T GetStatic<T>(string fieldName) { throw new PlatformNotSupportedException(); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { throw new PlatformNotSupportedException("AndroidJavaClass is only on Android"); }
	}

	public class AndroidJavaProxy
	{
		public readonly string javaInterface;
		public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
	}
}
