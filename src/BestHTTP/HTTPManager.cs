/*
 * Declares callback delegates for HTTP responses and request setup, plus the supported HTTP
 * methods and protocols.
 */
using UnityEngine;
using LitJson;
using LegacySystem;

using BestHTTP;
using BestHTTP.Forms;

public delegate void HTTPCallback (JsonData json);

public delegate void HTTPBeforeCallback (HTTPCallback callback, HTTPOperation operation);

/// <summary>
/// The URL and form are passed by ref, so a handler can replace either one and the caller sees the
/// new value.
/// </summary>
public delegate void HTTPBeforRequest(ref string url, ref WWWForm wwwForm);

namespace BestHTTP
{
    internal enum SupportedProtocols
    {
        HTTP,
        WebSocket
    }

    public enum HTTPMethods
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch
    }
}
