/*
 * Places the sun or moon once at start from the local time. The sun is shown from 12:00 to 19:59,
 * and the moon rises from 20:00 to midnight and sinks back until 05:59. Between 06:00 and 11:59
 * neither is shown.
 */
using UnityEngine;

public class SunCircle : MonoBehaviour {

	public GameObject _sun;
	public GameObject _moon;

	private Vector3 _sunFrom;
	private Vector3 _sunTo;
	Vector3 _sunScaleStart;
	Vector3 _sunScaleEnd;

	private Vector3 _moonFrom;
	private Vector3 _moonTo;
	Vector3 _moonScaleStart;
	Vector3 _moonScaleEnd;
	void Awake()
	{
		_sunFrom = new Vector3 (0.859f, 2.549f, 2.8f);
		_sunTo = new Vector3 (1.019f, 0.27f, 2.8f);
		_sunScaleStart = new Vector3 (1, 1, 1);
		_sunScaleEnd = new Vector3 (0.5f, 0.5f, 0.5f);

		_moonFrom = new Vector3 (1.019f, 0.38f, 2.8f);
		_moonTo = new Vector3 (1.0014f, 2.309f, 2.8f);
		_moonScaleStart = new Vector3 (0.4f, 0.4f, 0.4f);
		_moonScaleEnd = new Vector3 (0.9f, 0.9f, 0.9f);

		// Turns the moon 180 degrees around the y axis.
		_moon.transform.localEulerAngles = new Vector3 (0, 180, 0);
	}

	// Use this for initialization
	void Start () {

		float t = 0;
		float all = 0;
		if (System.DateTime.Now.Hour >= 12 && System.DateTime.Now.Hour <= 19) {
			_moon.SetActive (false);

			all = 420f;
			// Minutes since noon over 420. Vector3.Lerp clamps to 1, so from 19:00 on the sun
			// stays at its end point, e.g. 19:30 gives 450/420.
			t = (System.DateTime.Now.Hour - 12) * 60 + System.DateTime.Now.Minute;
			_sun.SetActive (true);

			float tIP = t / all;
			_sun.transform.localPosition = Vector3.Lerp (_sunFrom, _sunTo, tIP);
			_sun.transform.localScale = Vector3.Lerp (_sunScaleStart, _sunScaleEnd, tIP);
		
			return;
		}

		if (System.DateTime.Now.Hour >= 20) {
			_sun.SetActive (false);
			all = 240;

			// 20:00 gives 0 and 23:59 gives 239/240, so the moon rises and grows across the
			// evening.
			t = (System.DateTime.Now.Hour - 20) * 60 + System.DateTime.Now.Minute;
			_moon.SetActive (true);

			float tIP = t / all;
			Vector3 _MoonPos = Vector3.Lerp (_moonFrom, _moonTo, tIP);
			Vector3 _MoonScale = Vector3.Lerp (_moonScaleStart, _moonScaleEnd, tIP);

			_moon.transform.localPosition = _MoonPos;
			_moon.transform.localScale = _MoonScale;
		} 
		else if ((System.DateTime.Now.Hour <= 5)) 
		{
			_sun.SetActive (false);
			// After midnight the lerp runs back from _moonTo to _moonFrom over 300 minutes. From
			// 05:00 on it clamps at _moonFrom, e.g. 05:30 gives 330/300.
			all = 360f-60f;

			t = (System.DateTime.Now.Hour) * 60 + System.DateTime.Now.Minute;
			_moon.SetActive (true);

			float tIP = t / all;
			Vector3 _MoonPos = Vector3.Lerp ( _moonTo, _moonFrom,tIP);
			Vector3 _MoonScale = Vector3.Lerp ( _moonScaleEnd,_moonScaleStart,tIP);

			_moon.transform.localPosition = _MoonPos;
			_moon.transform.localScale = _MoonScale;
		}
		else
		{
			_sun.SetActive (false);
			_moon.SetActive (false);
		}
	}
}
