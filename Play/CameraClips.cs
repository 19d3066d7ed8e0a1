// The engine's part of the game scene: the camera's animation clips are engine assets that are not
// written. Each move the camera's animator plays takes a second of game time, then its clip's
// events reach the camera as Unity sends them: where it arrives (PauseAnimation), and for the
// steal's moves the head's parting and return.
using System.Collections.Generic;
using UnityEngine;

namespace Play
{
	public class CameraClips : MonoBehaviour
	{
		const float Length = 1;
		static readonly Dictionary<CameraStatus, string[]> ends = new Dictionary<CameraStatus, string[]>
		{
			{ CameraStatus.ToIsland, new[] { "PauseAnimation:Island" } },
			{ CameraStatus.Pet2Island, new[] { "PauseAnimation:Island" } },
			{ CameraStatus.Island2Pet, new[] { "PauseAnimation:Pet" } },
			{ CameraStatus.ToPlay, new[] { "StealToPlay", "PauseAnimation:Play" } },
			{ CameraStatus.ToAttack, new[] { "PauseAnimation:Attack" } },
			{ CameraStatus.ToSteal, new[] { "StealSeparateHead", "PauseAnimation:Steal" } },
			{ CameraStatus.ToStealSelected, new[] { "PauseAnimation:StealSelected" } },
			{ CameraStatus.ToFriendIsland, new[] { "PauseAnimation:FriendIsland" } },
			{ CameraStatus.NewIsland, new[] { "PauseAnimation:NewIsland" } },
		};

		GameCamera cameraScript;
		Animator animator;
		CameraStatus playing;
		float started = -1;

		void Awake()
		{
			cameraScript = GetComponent<GameCamera>();
			animator = GetComponent<Animator>();
		}

		void LateUpdate()
		{
			CameraStatus status = cameraScript.status;
			if (animator.speed == 0 || !animator.enabled || !ends.ContainsKey(status))
			{
				started = -1;
				return;
			}
			if (started < 0 || playing != status)
			{
				started = Time.time;
				playing = status;
			}
			if (Time.time - started < Length) return;
			started = -1;
			foreach (string e in ends[status])
			{
				string[] call = e.Split(':');
				SendMessage(call[0], call.Length == 1 ? null : System.Enum.Parse(typeof(CameraStatus), call[1]));
			}
		}
	}
}
