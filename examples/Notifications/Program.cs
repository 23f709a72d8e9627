/*
 * Starts the service stub, subscribes a client to the notification types named in the arguments,
 * and prints each pushed notification. Each input line either sets the desktop state ("minimized
 * true") or pushes a notification, and then prints the client's reading of that state.
 */
using System;
using System.Collections.Generic;
using Ixtelin.ActionService;
using Ixtelin.Notifications;

ActionServiceStub service = new ActionServiceStub();
service.Start();
NotificationUiClient client = new NotificationUiClient();
client.NewNotifications += messages =>
{
	foreach (Notification message in messages)
	{
		Console.WriteLine(message.Type + ": " + message.Text);
	}
};
client.UpdateSubscriptions(new List<string>(args).ConvertAll(Enum.Parse<NotificationType>), new List<NotificationType>());
Console.WriteLine("Subscriptions: " + string.Join(", ", client.GetSubscriptions()));
string line;
while ((line = Console.ReadLine()) != null)
{
	// A limit of two parts keeps spaces in the text, so "Error disk full" gives type Error and
	// text "disk full".
	string[] words = line.Split(' ', 2);
	if (words[0] == "minimized")
	{
		service.AllApplicationsMinimized = bool.Parse(words[1]);
	}
	else
	{
		service.Notify(Enum.Parse<NotificationType>(words[0]), words[1]);
	}
	Console.WriteLine("All applications minimized: " + client.AllApplicationsMinimized());
}
