/*
 * Forwards an NGUI click, with this button's GameServiceBtnType, to the shared Google game-service
 * controller.
 */
using UnityEngine;

public class GameServiceBtn : MonoBehaviour {
	public GameServiceBtnType type;

	void Awake () {
        
	}

	void OnClick () {
		clicked();
	}

	void clicked () {
        Debug.Log("Jalrito: clicked GPGS buttons");
		GoogleGameController.GetInstance().clickedBtn(type);
	}
}
