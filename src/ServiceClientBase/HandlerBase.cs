/*
 * Base for typed requests: Send puts the service and command numbers in front of the payload and
 * passes the frame to Request. The reply body goes to the subclass's Deserialize.
 */
using System.IO;
using Ixtelin.ActionService;

namespace Ixtelin.ServiceClientBase
{
	public abstract class HandlerBase<T>
	{
		readonly ClientPipeSocket m_socket;
		readonly RzServiceType m_service;
		readonly Commands m_command;

		protected HandlerBase(ClientPipeSocket socket, RzServiceType service, Commands command)
		{
			m_socket = socket;
			m_service = service;
			m_command = command;
		}

		protected T Send(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter output = new BinaryWriter(stream))
				{
					output.Write((int) m_service);
					output.Write((int) m_command);
					// Write(byte[]) adds no length prefix, so the payload directly follows the
					// header; null sends the header alone.
					output.Write(data ?? new byte[0]);
				}

				return Deserialize(m_socket.Request(stream.ToArray()));
			}
		}

		protected abstract T Deserialize(byte[] data);
	}
}
