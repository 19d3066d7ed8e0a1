/*
 * Sets the material's "_Percent" to the fraction of the day from the local clock, e.g. hour 0
 * gives 1/24 and hour 23 gives 1.
 */
using UnityEngine;
using System.Collections;

public class SetTime : MonoBehaviour {

	// Use this for initialization
	void Start () {
		gameObject.GetComponent<MeshRenderer>().material.SetFloat("_Percent", (float)(System.DateTime.Now.Hour + 1) / 24f);
	}

	//diaoshi,anzhaoxiaoshixunhuan
	int hour;
	/// <summary>
	/// Steps through the hours once per second, wrapping after 23.
	/// </summary>
	IEnumerator Start_Debug()
	{
		while (true) {
			yield return new WaitForSeconds(1);
			gameObject.GetComponent<MeshRenderer>().material.SetFloat("_Percent", (float)(((hour++)) %24) / 24f);
		}
	}
}
