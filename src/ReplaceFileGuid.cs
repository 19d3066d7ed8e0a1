/*
 * Holds two strings, searchGuid and relplaceGuid, with no behaviour of its own.
 */
using UnityEngine;

public class ReplaceFileGuid : MonoBehaviour
{
    public string searchGuid;
    public string relplaceGuid;
}
