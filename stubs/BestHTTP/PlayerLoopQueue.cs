// Stands in for BestHTTP's hand-over to the main thread: callbacks from network threads run in Update.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace BestHTTP
{
	internal class PlayerLoopQueue : MonoBehaviour
	{
		static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
		static PlayerLoopQueue instance;

		/// <summary>
		/// Called on the main thread before any work starts; makes the hidden pump again after a destroy.
		/// </summary>
		internal static void Ensure()
		{
			if (instance == null)
			{
				GameObject go = new GameObject("BestHTTP");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<PlayerLoopQueue>();
			}
		}

		internal static void Post(Action action)
		{
			queue.Enqueue(action);
		}

		void Update()
		{
			Action action;
			while (queue.TryDequeue(out action))
			{
				action();
			}
		}
	}
}
