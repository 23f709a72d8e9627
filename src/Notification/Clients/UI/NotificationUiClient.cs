/*
 * Sends notification subscription requests and a desktop-state query to the action service over a
 * client pipe socket, and turns the binary replies into .NET values. Each public method of
 * NotificationUiClient logs entry and exit, calls EnsureConnected, then builds a fresh handler on
 * the shared m_socket and calls its Execute. Execute encodes any arguments with a BinaryWriter and
 * passes them to Send, and the handler's Deserialize override decodes the reply. Notifications
 * pushed by the service arrive separately through HandleNewNotificationsEvent and are passed on to
 * OnNewNotifications.
 */
#pragma warning disable 0436
using System;
using System.Collections.Generic;
using System.IO;
using Ixtelin.ActionService;
using Ixtelin.Notifications;
using Ixtelin.ServiceClientBase;
using Common = Ixtelin.ActionService.Common;

namespace Ixtelin.Notifications
{
	class GetSubscriptionsHandler : HandlerBase<List<NotificationType>>
	{
		public GetSubscriptionsHandler(ClientPipeSocket socket) : base(socket, RzServiceType.ActionService, Commands.GetSubscriptions)
		{}

		public List<NotificationType> Execute()
		{
			// The request carries no payload; the command alone identifies it.
			return Send(null);
		}

		protected override List<NotificationType> Deserialize(byte[] data)
		{
			List<NotificationType> result = new List<NotificationType>();
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader input = new BinaryReader(stream))
				{
					// The reply is an Int32 count followed by that many UInt32 values, read
					// little-endian and each cast to NotificationType. For example, a count of 2
					// followed by two 4-byte values gives a two-item list, and a count of 0 gives
					// an empty list.
					int count = input.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						result.Add((NotificationType)input.ReadUInt32());
					}
				}
			}

			return result;
		}
	}

	class SubscribeHandler : HandlerBase<object>
	{
		public SubscribeHandler(ClientPipeSocket socket) : base(socket, RzServiceType.ActionService, Commands.SubscribeNotification)
		{}

		public void Execute(NotificationType type)
		{
			byte[] data;
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter output = new BinaryWriter(stream))
				{
					// The payload is only the type's value, as one 4-byte unsigned integer.
					output.Write((uint) type);
				}

				// ToArray is called after the writer's using block has disposed it, so every
				// written byte is already in the stream; MemoryStream.ToArray still works once the
				// stream is closed.
				data = stream.ToArray();
			}

			Send(data);
		}

		protected override object Deserialize(byte[] data)
		{
			// This command carries no reply value, so any returned bytes are ignored.
			return null;
		}
	}

	class UnsubscribeHandler : HandlerBase<object>
	{
		public UnsubscribeHandler(ClientPipeSocket socket) : base(socket, RzServiceType.ActionService, Commands.UnsubscribeNotification)
		{}

		public void Execute(NotificationType type)
		{
			byte[] data;
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter output = new BinaryWriter(stream))
				{
					output.Write((uint) type);
				}

				data = stream.ToArray();
			}

			Send(data);
		}

		protected override object Deserialize(byte[] data)
		{
			return null;
		}
	}

	class UpdateSubscriptionsHandler : HandlerBase<object>
	{
		public UpdateSubscriptionsHandler(ClientPipeSocket socket) : base(socket, RzServiceType.ActionService, Commands.UpdateSubscriptions)
		{}

		public void Execute(List<NotificationType> toSubscribe, List<NotificationType> toUnsubscribe)
		{
			byte[] data;
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter output = new BinaryWriter(stream))
				{
					// The payload is the subscribe count and its values, then the unsubscribe
					// count and its values. For example, one type to subscribe and none to
					// unsubscribe gives 4 + 4 + 4 = 12 bytes.
					output.Write(toSubscribe.Count);
					foreach (NotificationType item in toSubscribe)
					{
						output.Write((uint) item);
					}

					output.Write(toUnsubscribe.Count);
					foreach (NotificationType item in toUnsubscribe)
					{
						output.Write((uint) item);
					}
				}

				data = stream.ToArray();
			}

			Send(data);
		}

		protected override object Deserialize(byte[] data)
		{
			return null;
		}
	}

	/// <summary>
	/// GetAllApplicationsMinimized command handler
	/// </summary>
	class AllApplicationsMinimizedHandler : HandlerBase<bool>
	{
		public AllApplicationsMinimizedHandler(ClientPipeSocket socket) : base(socket, RzServiceType.ActionService, Commands.GetAllApplicationsMinimized)
		{
		}

		public bool Execute()
		{
			return Send(null);
		}

		protected override bool Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader input = new BinaryReader(stream))
				{
					// A single byte is read, and any nonzero value is true.
					return input.ReadBoolean();
				}
			}
		}

	}

	public class NotificationUiClient: NotificationClient
	{
		static readonly log4net.ILog Logger = Common.GetLogger("NotificationUiClient");

		public NotificationUiClient(): 
			base(Common.NacPipeName)
		{
			try
			{
				Logger.DebugFormat("==>NotificationUiClient()");
			}
			finally
			{
				Logger.DebugFormat("<==NotificationUiClient");
			}
		}


		public List<NotificationType> GetSubscriptions()
		{
			try
			{
				Logger.Debug("==>GetSubscriptions()");
				EnsureConnected();
				return new GetSubscriptionsHandler(m_socket).Execute();
			}
			finally
			{
				Logger.Debug("<==GetSubscriptions()");
			}
		}

		/// <summary>
		/// Use this method if you need to do both OP at one time. 
		/// </summary>
		public void UpdateSubscriptions(List<NotificationType> toSubscribe, List<NotificationType> toUnsubscribe)
		{
			try
			{
				// Both lists are formatted into the entry log before any other step.
				Logger.Debug(string.Format("==>UpdateSubscriptions([{0}],[{1}])", string.Join(",", toSubscribe), string.Join(",", toUnsubscribe)));
				EnsureConnected();
				// EnsureConnected has already run, so a connection is made even when both lists
				// are empty and nothing is sent.
				if (toSubscribe.Count == 0 && toUnsubscribe.Count == 0)
				{
					return;
				}
				new UpdateSubscriptionsHandler(m_socket).Execute(toSubscribe, toUnsubscribe);
			}
			finally
			{
				Logger.Debug("<==UpdateSubscriptions()");
			}
		}

		public void Subscribe(NotificationType type)
		{
			try
			{
				Logger.Debug(string.Format("==>Subscribe({0})",  type));
				EnsureConnected();
				new SubscribeHandler(m_socket).Execute(type);
			}
			finally
			{
				Logger.Debug("<==Subscribe()");
			}
		}


		public void Unsubscribe(NotificationType type)
		{
			try
			{
				Logger.Debug(string.Format("==>Unsubscribe({0})", type));
				EnsureConnected();
				new UnsubscribeHandler(m_socket).Execute(type);
			}
			finally
			{
				Logger.Debug("<==Unsubscribe()");
			}
			
		}

		protected override void HandleNewNotificationsEvent(ClientPipeSocket socket, byte[] data)
		{
			List<Notification> messages = null;
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader input = new BinaryReader(stream))
				{
					// The leading Int32 is read and discarded so that the reader sits at the start
					// of the notification list.
					input.ReadInt32();
					messages = input.ReadNotifications();
				}
			}

			// Subscribers are raised only after the reader and stream have been disposed, using
			// the fully decoded list.
			OnNewNotifications(messages);

		}

		/// <summary>
		/// Check if all apps are minimized.
		/// </summary>
		/// <returns>all apps are minimized status</returns>
		public bool AllApplicationsMinimized()
		{
			try
			{
				Logger.Debug("==>AllApplicationsMinimized()");
				EnsureConnected();
				// Returns the service's answer as decoded from its one-byte boolean reply.
				return new AllApplicationsMinimizedHandler(m_socket).Execute();
			}
			finally
			{
				Logger.Debug("<==AllApplicationsMinimized()");
			}
		}
	}
}
