/*
 * Rewrites a transform's world pose as though its current local values sat under a different
 * parent, and averages renderer bounds to find a visual center. The parent can be a given
 * transform or a pose passed as vectors. The vector overload writes that pose into one hidden,
 * inactive GameObject, created on first use and kept in a static field, then calls the
 * transform-based overload, so every such call reuses that object.
 */
using UnityEngine;

public class GameObjectUtils
{
	private static Transform tempTransform;
	
	/// <summary>
	/// Treats target's local values as if localSpace were its parent and writes the world result.
	/// </summary>
	public static void AsLocalToWorld(Transform target, Transform localSpace){
		target.position = localSpace.TransformPoint(target.localPosition);
		// Applies localSpace's world Euler angles as an extra world-space rotation on top of the
		// target's current rotation.
		target.Rotate(localSpace.eulerAngles,Space.World);
		target.localScale = new Vector3(target.lossyScale.x*localSpace.localScale.x,
			target.lossyScale.y*localSpace.localScale.y,
			target.lossyScale.z*localSpace.localScale.z);
	}
	
	public static void AsLocalToWorld(Transform target, Vector3 assumeParentPosition, Vector3 assumeParentEulerAngles, Vector3 assumeParentScale){
		CreatTempGameObject();
		tempTransform.position = assumeParentPosition;
		tempTransform.eulerAngles = assumeParentEulerAngles;
		tempTransform.localScale = assumeParentScale;
		AsLocalToWorld(target, tempTransform);
	}
	
	public static void DebugGetLocalSpace(Transform target, Transform localSpace){
		target.position = localSpace.TransformPoint(target.localPosition);
		target.Rotate(localSpace.eulerAngles,Space.World);
		target.localScale = new Vector3(target.lossyScale.x/localSpace.localScale.x,
			target.lossyScale.y/localSpace.localScale.y,
			target.lossyScale.z/localSpace.localScale.z);
	}
	
	private static void CreatTempGameObject(){
		if(tempTransform == null){
			GameObject go = new GameObject("GameObjectUtils");
			tempTransform = go.transform;
			tempTransform.gameObject.SetActive(false);
		}
	}

	public static Vector3 GetCenter(GameObject go) {
		Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
		Vector3 center = Vector3.zero;
		int count = 0;
		foreach (Renderer renderer in renderers) {
			// These are exact type checks, so subclasses and other renderer kinds are skipped;
			// e.g. centers (0,0,0) and (2,0,0) average to (1,0,0).
			if(renderer.GetType() == typeof(MeshRenderer) || renderer.GetType() == typeof(SkinnedMeshRenderer)) {
				count++;
				center += renderer.bounds.center;
			}
		}
		if(count > 0){
			return center / count;
		}
		return Vector3.zero;
	}
}
