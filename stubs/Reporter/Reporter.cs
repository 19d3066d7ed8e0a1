// Stands in for the Reporter on-screen log viewer component: nothing is drawn here, so it has nothing to show.
using UnityEngine;

public class Reporter : MonoBehaviour
{
	/// <summary>
	/// Called from ReporterGUI.OnGUI; the engine stand-in draws nothing.
	/// </summary>
	public void OnGUIDraw ()
	{
	}
}
