/*
 * Shows a message to be acknowledged on the menu's popup and answers the caller with true.
 */
using System;

public class DialogManager {
	private static DialogManager _instance;
	
	public static DialogManager Instance
	{
		get
		{
			if(_instance == null)
				_instance = new DialogManager();
			return _instance;
		}
	}
	
	public void ShowSubmitDialog(string message, Action<bool> callback)
	{
		MenuController.ShowPopUP(message);
		callback(true);
	}
}
