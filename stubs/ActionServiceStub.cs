// Stand-in for the ActionService, the Windows service that owns the NAC pipe: it serves that pipe
// for the tests and the example, with one subscription set per client and a settable desktop state.
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using Ixtelin.Notifications;

namespace Ixtelin.ActionService
{
	public class ActionServiceStub
	{
		readonly Dictionary<BinaryWriter, HashSet<NotificationType>> m_clients = new Dictionary<BinaryWriter, HashSet<NotificationType>>();

		public bool AllApplicationsMinimized { get; set; }

		public void Start()
		{
			new Thread(Listen) { IsBackground = true }.Start();
		}

		public void Notify(NotificationType type, string text)
		{
			MemoryStream message = new MemoryStream();
			BinaryWriter data = new BinaryWriter(message);
			data.Write((int) Commands.NewNotifications);
			data.Write(1);
			data.Write((uint) type);
			data.Write(text);
			lock (m_clients)
			{
				foreach (BinaryWriter output in m_clients.Keys)
				{
					if (m_clients[output].Contains(type))
					{
						Send(output, message);
					}
				}
			}
		}

		void Listen()
		{
			while (true)
			{
				NamedPipeServerStream pipe = new NamedPipeServerStream(Common.NacPipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);
				pipe.WaitForConnection();
				new Thread(() => Serve(pipe)) { IsBackground = true }.Start();
			}
		}

		void Serve(Stream pipe)
		{
			BinaryReader input = new BinaryReader(pipe);
			BinaryWriter output = new BinaryWriter(pipe);
			HashSet<NotificationType> subscriptions = new HashSet<NotificationType>();
			lock (m_clients)
			{
				m_clients.Add(output, subscriptions);
			}

			try
			{
				while (true)
				{
					input.ReadInt32(); // length
					input.ReadInt32(); // service
					Commands command = (Commands) input.ReadInt32();
					MemoryStream reply = new MemoryStream();
					BinaryWriter data = new BinaryWriter(reply);
					data.Write(0);
					lock (m_clients)
					{
						switch (command)
						{
							case Commands.GetSubscriptions:
								data.Write(subscriptions.Count);
								foreach (NotificationType type in subscriptions)
								{
									data.Write((uint) type);
								}
								break;
							case Commands.SubscribeNotification:
								subscriptions.Add((NotificationType) input.ReadUInt32());
								break;
							case Commands.UnsubscribeNotification:
								subscriptions.Remove((NotificationType) input.ReadUInt32());
								break;
							case Commands.UpdateSubscriptions:
								for (int i = input.ReadInt32(); i > 0; i--)
								{
									subscriptions.Add((NotificationType) input.ReadUInt32());
								}
								for (int i = input.ReadInt32(); i > 0; i--)
								{
									subscriptions.Remove((NotificationType) input.ReadUInt32());
								}
								break;
							case Commands.GetAllApplicationsMinimized:
								data.Write(AllApplicationsMinimized);
								break;
						}

						Send(output, reply);
					}
				}
			}
			catch (IOException)
			{
				lock (m_clients)
				{
					m_clients.Remove(output);
				}
			}
		}

		static void Send(BinaryWriter output, MemoryStream message)
		{
			output.Write((int) message.Length);
			output.Write(message.ToArray());
			output.Flush();
		}
	}
}
