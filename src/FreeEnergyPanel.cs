/*
 * Empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

using Holoville.HOTween;


public class FreeEnergyPanel : MonoBehaviour{
	
}
