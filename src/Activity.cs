/*
 * MonoBehaviour carrying a public integer id set on the component.
 */
using UnityEngine;

public class Activity : MonoBehaviour
{
	public int id;
	void Awake()
	{
	}
	
	void Show()
	{
		
	}
}
