using System;

namespace Assets.Scripts.GameCore.NotificationManager
{
	public interface INotificationManager
	{
		event Action<NotificationCode> OnClicked;
		void Cancel(int id);
		/// <summary>
		/// Cancel by code takes the same optional rangeParametr as Send, zero by default in both.
		/// </summary>
		void Send(int seconds, NotificationCode code, int rangeParametr = 0);
		void Cancel(NotificationCode code, int rangeParametr = 0);
		void CancelAll();
	}
}
