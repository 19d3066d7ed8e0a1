/*
 * Holds three IslandLoading references assigned in the Inspector.
 */
using UnityEngine;

public class StealIslandLoading : MonoBehaviour {
    public IslandLoading[] loadings = new IslandLoading[3];
}
