using UnityEngine;
using System.Collections;

/// <summary>
/// Now and then, while the camera shows the wheel, a few dolphins jump out of the sea near the
/// player's island; each Dolphin jumps again or dives away by itself.
/// </summary>
public class DolphinController
{
	// Runs on the scene's coroutine host, so it ends when the scene is reloaded (logout).
	public static void CreateDolphins()
	{
		CoroutineProxy.Start(Create());
	}

	static IEnumerator Create()
	{
		ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/Island/Dolphin");
		yield return request;
		GameObject prefab = request.asset as GameObject;
		while (true)
		{
			yield return new WaitForSeconds(Random.Range(20f, 40f));
			if (Global.camera.status != CameraStatus.Play || Global.selfIsland == null)
			{
				continue;
			}
			for (int i = Random.Range(1, 4); i > 0; i--)
			{
				GameObject dolphin = Object.Instantiate(prefab);
				Vector3 position = Global.selfIsland.transform.position + new Vector3(Random.Range(-4f, 4f), 0, Random.Range(-2f, 2f));
				position.y = Global.seaPlaneY;
				dolphin.transform.position = position;
			}
		}
	}
}
