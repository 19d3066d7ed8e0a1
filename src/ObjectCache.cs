using UnityEngine;

/// <summary>
/// Objects assigned in the Inspector, looked up by their name.
/// </summary>
public class ObjectCache : MonoBehaviour
{
	public Object[] objects;

	// The first object with that name, or null.
	public Object get(string name)
	{
		foreach (Object o in objects)
		{
			if (o != null && o.name == name)
			{
				return o;
			}
		}
		return null;
	}

	public Sprite getSprite(string name)
	{
		return get(name) as Sprite;
	}
}
