/*
 * Notification model, plus a reader for the pushed list format: an int count, then for each item a
 * uint type and a length-prefixed string.
 */
using System.Collections.Generic;
using System.IO;

namespace Ixtelin.Notifications
{
	public enum NotificationType
	{
		Info,
		Warning,
		Error
	}

	public class Notification
	{
		public NotificationType Type { get; set; }
		public string Text { get; set; }
	}

	public static class NotificationReader
	{
		public static List<Notification> ReadNotifications(this BinaryReader input)
		{
			List<Notification> result = new List<Notification>();
			int count = input.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				// The enum cast checks nothing, so a type value the enum lacks is kept as a bare
				// number.
				result.Add(new Notification { Type = (NotificationType) input.ReadUInt32(), Text = input.ReadString() });
			}

			return result;
		}
	}
}
