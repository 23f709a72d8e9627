/*
 * xUnit tests that drive NotificationUiClient against one stub, started once by the static
 * constructor. xUnit builds a new instance per test, so each test gets a new client, but the stub
 * and its desktop state are shared by all tests.
 */
using System.Collections.Generic;
using Ixtelin.ActionService;
using Ixtelin.Notifications;
using Xunit;

public class NotificationUiClientTests
{
	static readonly ActionServiceStub Service = new ActionServiceStub();
	readonly NotificationUiClient m_client = new NotificationUiClient();

	static NotificationUiClientTests()
	{
		Service.Start();
	}

	[Fact]
	public void SubscribeAndUnsubscribe()
	{
		m_client.Subscribe(NotificationType.Warning);
		m_client.Subscribe(NotificationType.Error);
		m_client.Unsubscribe(NotificationType.Warning);
		Assert.Equal(new[] { NotificationType.Error }, m_client.GetSubscriptions());
	}

	[Fact]
	public void UpdateSubscriptions()
	{
		m_client.Subscribe(NotificationType.Info);
		m_client.UpdateSubscriptions(new List<NotificationType> { NotificationType.Warning, NotificationType.Error }, new List<NotificationType> { NotificationType.Info });
		// Two empty lists change nothing, because the stub's loops run zero times; the set stays
		// Warning and Error.
		m_client.UpdateSubscriptions(new List<NotificationType>(), new List<NotificationType>());
		Assert.Equal(new[] { NotificationType.Warning, NotificationType.Error }, m_client.GetSubscriptions());
	}

	[Fact]
	public void AllApplicationsMinimized()
	{
		// The flag lives on the shared static stub, so this test leaves it false for the others.
		Service.AllApplicationsMinimized = true;
		Assert.True(m_client.AllApplicationsMinimized());
		Service.AllApplicationsMinimized = false;
		Assert.False(m_client.AllApplicationsMinimized());
	}

	[Fact]
	public void PushesSubscribedNotifications()
	{
		List<Notification> received = new List<Notification>();
		m_client.NewNotifications += received.AddRange;
		m_client.Subscribe(NotificationType.Error);
		Service.Notify(NotificationType.Info, "skipped");
		Service.Notify(NotificationType.Error, "disk full");
		m_client.GetSubscriptions(); // its reply follows both pushes on the pipe
		// The reader raises each push before completing the reply, so the handler has run once
		// GetSubscriptions returns; Info was never subscribed, so only one item arrives.
		Notification message = Assert.Single(received);
		Assert.Equal(NotificationType.Error, message.Type);
		Assert.Equal("disk full", message.Text);
	}
}
