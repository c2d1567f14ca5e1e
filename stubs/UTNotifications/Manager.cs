// Stand-in for the UTNotifications plug-in's Manager (local and push notifications): calls that do nothing.
namespace UTNotifications
{
	public class Manager
	{
		public static readonly Manager Instance = new Manager();

		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id)
		{
		}

		public void CancelAllNotifications()
		{
		}
	}
}
