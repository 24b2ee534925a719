/*
 * Forwards an NGUI click, with this button's GoogleGameBtnType, to the shared Google game-service
 * controller.
 */
using UnityEngine;

public class GoogleGameBtn : MonoBehaviour {
	public GoogleGameBtnType googleGameBtnType;
	
	void OnClick () {
		clicked();
	}
	
	void clicked () {
		GoogleGameController.GetInstance().clickedBtn(googleGameBtnType);
	}
}
