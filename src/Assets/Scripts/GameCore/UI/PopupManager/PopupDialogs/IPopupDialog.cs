using System;

namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs
{
	/// <summary>
	/// Each dialog carries a Guid, a type, a priority and a start delay.
	/// </summary>
	public interface IPopupDialog
	{
		Guid Guid { get; }
		PopupType Type { get; }
		PriorityOfPopupDialog Priority { get; }
		float StartDelay { get; }
		bool IsActive { get; }
		bool IsClosed { get; }
		void Show();
		void Hide();
		void Destroy();
		/// <summary>
		/// Returns a callback instead of acting at once; both parameters are optional.
		/// </summary>
		EventDelegate.Callback OnClickExit(Action action = null, string nameSoundOfClick = null);
	}
}
