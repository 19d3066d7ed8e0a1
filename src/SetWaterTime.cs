/*
 * Colours the camera background for day or night from the local hour.
 */
using UnityEngine;
using System.Collections;

public class SetWaterTime : MonoBehaviour 
{
	public Color noonColor;
	public Color nightColor;
	public Camera mCamera;

	private Color currentColor = new Color();
	// Use this for initialization
	void Start () 
	{
		SetHour (System.DateTime.Now.Hour);
	}


	int mHour;
	IEnumerator Start_Debug()
	{
		while (true) {
			yield return new WaitForSeconds(1);
			SetHour(mHour++);
		}
	}


	void SetHour(int hour)
	{
		if (mCamera != null) 
		{
			hour %= 24;
			// Hours 6 through 20 use noonColor; for example, 20 is still day and 21 is night.
			if (hour < 6 || hour > 20) 
			{
				currentColor = nightColor;

			} 
			else 
			{
				currentColor = noonColor;
			}
			mCamera.backgroundColor = currentColor;
		}
	}
}
