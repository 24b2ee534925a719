/*
 * Carries the native dialog's answers: whoever shows a dialog invokes OnDialogClicked with the
 * text of the button pressed, and GameController listens to it for the quit question.
 */
using System;

public class DialogController {
	public static Action<string> OnDialogClicked;
}
