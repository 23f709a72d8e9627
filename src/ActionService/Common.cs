/*
 * Pipe name, logger lookup, and the service and command numbers that lead each request on that
 * pipe.
 */
namespace Ixtelin.ActionService
{
	public static class Common
	{
		public const string NacPipeName = "Ixtelin.Nac";

		public static log4net.ILog GetLogger(string name)
		{
			return log4net.LogManager.GetLogger(name);
		}
	}

	public enum RzServiceType
	{
		ActionService = 1
	}

	public enum Commands
	{
		/// <summary>
		/// Values start at 1 because ClientPipeSocket reads any frame led by 0 as a reply.
		/// </summary>
		GetSubscriptions = 1,
		SubscribeNotification,
		UnsubscribeNotification,
		UpdateSubscriptions,
		GetAllApplicationsMinimized,
		NewNotifications
	}
}
