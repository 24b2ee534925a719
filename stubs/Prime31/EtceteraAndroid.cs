// Stand-in for Prime31's Etcetera plugin (Android native dialogs): a dialog is printed and stays
// open until the host answers it with one of its buttons (Answer), which raises the
// EtceteraAndroidManager event of that button.
using System;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		static string[] buttons;
		static bool isReview;

		// The open dialog as one line ("title | message | [button] [button]"), or null.
		public static string OpenDialog { get; private set; }

		public static void showAlert(string title, string message, string positiveButton)
		{
			Open(title, message, false, positiveButton);
		}

		public static void showAlert(string title, string message, string positiveButton, string negativeButton)
		{
			Open(title, message, false, positiveButton, negativeButton);
		}

		public static void askForReviewNow(string title, string message, bool isAmazonAppStore)
		{
			Open(title, message, true, "Rate", "Remind Me Later", "Don't Ask Again");
		}

		// Presses a button of the open dialog (any letter case); false when there is no open
		// dialog or it has no such button.
		public static bool Answer(string buttonText)
		{
			if (OpenDialog == null)
				return false;
			int i = Array.FindIndex(buttons, b => string.Equals(b, buttonText, StringComparison.OrdinalIgnoreCase));
			if (i < 0)
				return false;
			string button = buttons[i];
			OpenDialog = null;
			buttons = null;
			if (!isReview)
				EtceteraAndroidManager.RaiseAlertButtonClicked(button);
			else
				EtceteraAndroidManager.RaiseReviewAnswer(i);
			return true;
		}

		static void Open(string title, string message, bool review, params string[] dialogButtons)
		{
			buttons = dialogButtons;
			isReview = review;
			OpenDialog = title + " | " + message + " | [" + string.Join("] [", dialogButtons) + "]";
			UnityEngine.Debug.Log("Dialog: " + OpenDialog);
		}
	}

	public static class EtceteraAndroidManager
	{
		public static event Action<string> alertButtonClickedEvent;
		public static event Action askForReviewDontAskAgainEvent;
		public static event Action askForReviewRemindMeLaterEvent;
		public static event Action askForReviewWillOpenMarketEvent;

		internal static void RaiseAlertButtonClicked(string button)
		{
			if (alertButtonClickedEvent != null)
				alertButtonClickedEvent(button);
		}

		// 0 = Rate, 1 = Remind Me Later, 2 = Don't Ask Again.
		internal static void RaiseReviewAnswer(int button)
		{
			Action e = button == 0 ? askForReviewWillOpenMarketEvent : button == 1 ? askForReviewRemindMeLaterEvent : askForReviewDontAskAgainEvent;
			if (e != null)
				e();
		}
	}
}
