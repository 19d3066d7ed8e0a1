/*
 * Interface for frames that report their type and produce bytes.
 */
namespace BestHTTP.WebSocket.Frames
{
	public interface IWebSocketFrameWriter
	{
		WebSocketFrameTypes Type { get; }

		byte[] Get ();
	}
}
