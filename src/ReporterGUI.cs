/*
 * Forwards each OnGUI call to the Reporter component on the same GameObject.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour
{
	Reporter reporter;
	
	public ReporterGUI()
	{
	}
	
	private void Awake(){
		reporter = this.gameObject.GetComponent<Reporter>();
	}

	private void OnGUI()
	{
		reporter.OnGUIDraw();
	}
}
