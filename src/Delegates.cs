/*
 * Declares delegate signatures shared across the game: parameterless and single-argument
 * callbacks, an animation delegate whose completion callback is optional, a pair that hands out
 * and takes back a Transform by index, and callbacks carrying a result string, recipient ids and a
 * request id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public delegate void AniFinished ();
public delegate void Animate (AniFinished fn = null);

public delegate void EmptyDelegate ();
public delegate void OneHashTableDelegate (Hashtable param);
public delegate void OneIntDelegate (int param);
public delegate void OneObjDelegate (object param);
public delegate void OneParamDelegate (string param);

public delegate void ReleaseItem (Transform item, int index);
public delegate Transform ReqeustItem (int index);

public delegate void InviteCallback (string result, IEnumerable<string> to, string requestId);
public delegate void SendSpinsCallback (string result, IEnumerable<string> to, string requestId);
