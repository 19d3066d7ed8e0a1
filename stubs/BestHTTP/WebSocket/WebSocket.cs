// Stands in for BestHTTP's WebSocket: a ClientWebSocket whose events are raised on the player loop.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP.WebSocket
{
	public class WebSocket
	{
		public Action<WebSocket> OnOpen;
		public Action<WebSocket, string> OnMessage;
		public Action<WebSocket, Exception> OnError;
		public Action<WebSocket, UInt16, string> OnClosed;

		readonly Uri uri;
		readonly ClientWebSocket socket = new ClientWebSocket();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		Task sending = Task.CompletedTask;
		volatile bool closing;

		public WebSocket (Uri uri)
		{
			this.uri = uri;
		}

		public bool IsOpen
		{
			get { return socket.State == WebSocketState.Open; }
		}

		public void Open ()
		{
			PlayerLoopQueue.Ensure();
			Task.Run(Receive);
		}

		/// <summary>
		/// Sends one text frame; frames go out in the order they are sent.
		/// </summary>
		public void Send (string message)
		{
			byte[] data = Encoding.UTF8.GetBytes(message);
			Queue(() => socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, cancel.Token));
		}

		/// <summary>
		/// Sends the close frame; OnClosed follows when the server answers it. Closing while connecting
		/// drops the connection without events.
		/// </summary>
		public void Close ()
		{
			closing = true;
			if (socket.State == WebSocketState.Open)
			{
				Queue(() => socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None));
			}
			else
			{
				cancel.Cancel();
			}
		}

		void Queue (Func<Task> send)
		{
			lock (cancel)
			{
				sending = sending.ContinueWith(t => send()).Unwrap();
			}
		}

		async Task Receive ()
		{
			try
			{
				await socket.ConnectAsync(uri, cancel.Token);
				PlayerLoopQueue.Post(() => { if (OnOpen != null) OnOpen(this); });
				byte[] buffer = new byte[8192];
				MemoryStream message = new MemoryStream();
				while (true)
				{
					WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancel.Token);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						UInt16 code = (UInt16)(result.CloseStatus ?? WebSocketCloseStatus.Empty);
						string reason = result.CloseStatusDescription ?? string.Empty;
						if (socket.State == WebSocketState.CloseReceived)
						{
							Queue(() => socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None));
						}
						PlayerLoopQueue.Post(() => { if (OnClosed != null) OnClosed(this, code, reason); });
						return;
					}
					message.Write(buffer, 0, result.Count);
					if (!result.EndOfMessage)
					{
						continue;
					}
					// Only text frames have a listener here; binary frames are dropped.
					if (result.MessageType == WebSocketMessageType.Text)
					{
						string text = Encoding.UTF8.GetString(message.ToArray());
						PlayerLoopQueue.Post(() => { if (OnMessage != null) OnMessage(this, text); });
					}
					message.SetLength(0);
				}
			}
			catch (Exception e)
			{
				if (!closing)
				{
					PlayerLoopQueue.Post(() => { if (OnError != null) OnError(this, e); });
				}
			}
		}
	}
}
