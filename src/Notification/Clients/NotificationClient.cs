/*
 * Base for notification pipe clients that hold one ClientPipeSocket, replacing it once its pipe is
 * gone. The socket's pushed frames go to the subclass's decoder and come out as NewNotifications,
 * raised on the socket's background reader thread.
 */
using System;
using System.Collections.Generic;
using Ixtelin.ServiceClientBase;

namespace Ixtelin.Notifications
{
	public abstract class NotificationClient
	{
		readonly string m_pipeName;
		protected ClientPipeSocket m_socket;

		public event Action<List<Notification>> NewNotifications;

		protected NotificationClient(string pipeName)
		{
			m_pipeName = pipeName;
		}

		/// <summary>
		/// Connects on first use, and again after the service dropped the pipe.
		/// </summary>
		protected void EnsureConnected()
		{
			if (m_socket != null && m_socket.IsConnected)
			{
				return;
			}

			// A failed reader disposes its pipe, so a new socket is built instead of reconnecting
			// the old one.
			m_socket = new ClientPipeSocket(m_pipeName);
			m_socket.EventReceived += HandleNewNotificationsEvent;
			m_socket.Connect();
		}

		protected abstract void HandleNewNotificationsEvent(ClientPipeSocket socket, byte[] data);

		protected void OnNewNotifications(List<Notification> messages)
		{
			NewNotifications?.Invoke(messages);
		}
	}
}
