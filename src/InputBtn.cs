/*
 * Passes an on-screen direction button to the input controller on press-down only. NGUI's release
 * call, with false, is ignored, so one press gives one move.
 */
using UnityEngine;

public class InputBtn : MonoBehaviour {
	public InputController inputController;
	public InputBtnType inputBtnType;
	
	void OnPress (bool isPressed) {
        Debug.Log("InputBtn OnPress " + isPressed.ToString());
		pressed(isPressed);
	}

	void pressed (bool isPressed) {
		if (!isPressed)
			return;
		inputController.pressedBtn(inputBtnType);
	}
}
