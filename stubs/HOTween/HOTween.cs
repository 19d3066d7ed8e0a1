// Stand-in for the HOTween tween plug-in (Holoville.HOTween): the members the scripts call; tweens run on the player loop.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween
{
	public enum EaseType { Linear, EaseInSine, EaseOutSine, EaseInOutSine, EaseInQuad, EaseOutQuad, EaseInOutQuad, EaseInCubic, EaseInOutCubic, EaseOutQuart, EaseInQuint, EaseInBack, EaseOutBack, EaseOutBounce, EaseOutElastic }

	/// <summary>
	/// Only Yoyo exists here, so a tween of several loops always plays its odd loops backwards;
	/// HOTween also has Restart, its default, and Incremental.
	/// </summary>
	public enum LoopType { Yoyo }

	public class TweenEvent
	{
		public readonly object[] parms;

		internal TweenEvent(object[] p_parms) { parms = p_parms; }
	}

	public class TweenParms
	{
		internal List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		/// <summary>
		/// Tweens here default to EaseOutQuart, while HOTween's own default ease is EaseOutQuad.
		/// </summary>
		internal EaseType ease = EaseType.EaseOutQuart;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType;
		internal TweenDelegate.TweenCallback onStart, onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
		internal object[] onCompleteParms;

		public TweenParms Prop(string p_propName, object p_endVal) { props.Add(new KeyValuePair<string, object>(p_propName, p_endVal)); return this; }
		public TweenParms Ease(EaseType p_easeType) { ease = p_easeType; return this; }
		public TweenParms Delay(float p_delay) { delay = p_delay; return this; }
		public TweenParms Loops(int p_loops, LoopType p_loopType) { loops = p_loops; loopType = p_loopType; return this; }
		public TweenParms OnStart(TweenDelegate.TweenCallback p_function) { onStart = p_function; return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function) { onComplete = p_function; return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms) { onCompleteWParms = p_function; onCompleteParms = p_funcParms; return this; }
	}

	public class Tweener
	{
		internal readonly object target;
		internal readonly List<PlugProp> plugs = new List<PlugProp>();
		internal bool killed, started;
		readonly float duration;
		readonly TweenParms parms;
		float elapsed;

		public bool isComplete { get; private set; }

		internal Tweener(object p_target, float p_duration, TweenParms p_parms)
		{
			target = p_target; duration = p_duration; parms = p_parms;
			foreach (KeyValuePair<string, object> kv in p_parms.props) {
				PlugProp plug = PlugProp.Create(p_target, kv.Key, kv.Value);
				if (plug != null) plugs.Add(plug);
			}
		}

		public void Kill() { HOTween.Kill(this); }

		public IEnumerator WaitForCompletion()
		{
			while (!isComplete) yield return null;
		}

		internal void Update(float p_dt)
		{
			if (target is Object && (Object)target == null) { HOTween.Kill(this); return; }
			elapsed += p_dt;
			float time = elapsed - parms.delay;
			if (time < 0) return;
			if (!started) {
				started = true;
				foreach (PlugProp plug in plugs) plug.Startup(target);
				HOTween.Overwrite(this);
				if (parms.onStart != null) parms.onStart();
				if (killed) return;
			}
			// Loops of -1 end the tween on its first update here, because time is already at least
			// duration times -1; in HOTween, -1 loops forever.
			bool done = time >= duration * parms.loops;
			int loop = done ? parms.loops - 1 : (int)(time / duration);
			float t = done ? 1 : (time - loop * duration) / duration;
			if (parms.loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
			float eased = Ease.Evaluate(parms.ease, t);
			foreach (PlugProp plug in plugs) plug.Apply(target, eased);
			if (!done) return;
			isComplete = true;
			HOTween.Kill(this);
			if (parms.onComplete != null) parms.onComplete();
			if (parms.onCompleteWParms != null) parms.onCompleteWParms(new TweenEvent(parms.onCompleteParms));
		}
	}

	public static class HOTween
	{
		static readonly List<Tweener> tweens = new List<Tweener>();
		static Runner runner;
		static bool overwrite;

		class Runner : MonoBehaviour
		{
			void Update()
			{
				foreach (Tweener t in tweens.ToArray()) if (!t.killed) t.Update(Time.deltaTime);
			}
		}

		static void EnsureRunner()
		{
			if (runner != null) return;
			GameObject go = new GameObject("HOTween");
			Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<Runner>();
		}

		public static void Init(bool p_permanentInstance, bool p_renameInstanceToCountTweens, bool p_allowOverwriteManager)
		{
			overwrite = p_allowOverwriteManager;
			EnsureRunner();
		}

		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			EnsureRunner();
			Tweener t = new Tweener(p_target, p_duration, p_parms);
			tweens.Add(t);
			return t;
		}

		public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal)
		{
			return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal));
		}

		// Kills a tweener, or every tweener of a target, without callbacks.
		public static void Kill(object p_tweenerOrTarget)
		{
			foreach (Tweener t in tweens.ToArray()) {
				if (t == p_tweenerOrTarget || t.target == p_tweenerOrTarget) { t.killed = true; tweens.Remove(t); }
			}
		}

		// With the overwrite manager on, a starting tween takes its properties from older running tweens of the same target.
		internal static void Overwrite(Tweener p_tweener)
		{
			if (!overwrite) return;
			foreach (Tweener t in tweens.ToArray()) {
				if (t == p_tweener || !t.started || t.target != p_tweener.target) continue;
				if (t.plugs.RemoveAll(a => p_tweener.plugs.Exists(b => b.name == a.name)) > 0 && t.plugs.Count == 0) Kill(t);
			}
		}
	}
}

namespace Holoville.HOTween.Core
{
	public static class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
	}
}
