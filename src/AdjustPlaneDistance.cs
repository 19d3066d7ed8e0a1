/*
 * Pushes the canvas on this object out to a fixed far plane distance while the camera heads to
 * attack or steal, and puts it back at its first recorded distance when play resumes, driven by
 * "CameraStatus" events.
 */
using UnityEngine;

public class AdjustPlaneDistance : MonoBehaviour
{
	private Canvas canvas;
	private float nearPlane = -1;
	private float farPlane = 3.8f;

	private void Awake()
	{
		canvas = GetComponent<Canvas>();
	}

	private void OnEnable()
	{
		EventCenter.AddListener("CameraStatus", OnCameraChanged);
	}

	private void OnDisable()
	{
		EventCenter.RemoveListener("CameraStatus", OnCameraChanged);
	}

	private void OnCameraChanged(object args)
	{
		if (Global.camera.status == CameraStatus.ToAttack || Global.camera.status == CameraStatus.ToSteal)
		{
			SetWorldCanvasDistance(true);
		}
		else if (Global.camera.status == CameraStatus.Play && canvas.planeDistance == farPlane)
		{
			SetWorldCanvasDistance(false);
		}
	}

	public void SetWorldCanvasDistance(bool far)
	{
		// The -1 start value marks the near distance as unrecorded, so the canvas's own distance
		// is captured once, before the first change.
		if (nearPlane < 0)
		{
			nearPlane = canvas.planeDistance;
		}
		canvas.planeDistance = far ? farPlane : nearPlane;
	}
}
