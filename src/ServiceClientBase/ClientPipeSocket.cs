/*
 * Frames every message as an int length followed by its bytes. Request writes one frame under a
 * lock and blocks until the reader thread, started by Connect, receives a frame led by int 0. That
 * frame's remaining bytes become the result. All other frames go whole to EventReceived on the
 * reader thread. If reading fails, the pipe is disposed and any waiting request gets the
 * exception.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtelin.ServiceClientBase
{
	/// <summary>
	/// Sends one request at a time; a background reader raises EventReceived for each message the service pushes.
	/// </summary>
	public class ClientPipeSocket
	{
		const int ConnectTimeout = 5000;

		readonly NamedPipeClientStream m_pipe;
		TaskCompletionSource<byte[]> m_reply;

		public event Action<ClientPipeSocket, byte[]> EventReceived;

		public ClientPipeSocket(string pipeName)
		{
			m_pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
		}

		public bool IsConnected
		{
			get { return m_pipe.IsConnected; }
		}

		public void Connect()
		{
			m_pipe.Connect(ConnectTimeout);
			new Thread(Read) { IsBackground = true }.Start();
		}

		public byte[] Request(byte[] payload)
		{
			lock (m_pipe)
			{
				m_reply = new TaskCompletionSource<byte[]>();
				BinaryWriter output = new BinaryWriter(m_pipe);
				output.Write(payload.Length);
				output.Write(payload);
				output.Flush();
				return m_reply.Task.GetAwaiter().GetResult();
			}
		}

		void Read()
		{
			BinaryReader input = new BinaryReader(m_pipe);
			try
			{
				while (true)
				{
					byte[] message = input.ReadBytes(input.ReadInt32());
					if (BitConverter.ToInt32(message, 0) == 0)
					{
						// The range drops the 4-byte reply marker, so callers see only the body.
						m_reply.SetResult(message[4..]);
					}
					else
					{
						EventReceived?.Invoke(this, message);
					}
				}
			}
			catch (Exception e)
			{
				m_pipe.Dispose();
				// TrySet is used because the pending result may already be complete; m_reply is
				// null if no request was ever sent.
				m_reply?.TrySetException(e);
			}
		}
	}
}
