/*
 * One answer button of the question page. Built from a prefab for each choice; it shows the
 * answer on its label, and a click hands that answer to QuestionContinueController.clickedAns.
 */
using UnityEngine;

public class QuestionBtn : MonoBehaviour {
	public QuestionContinueController questionContinueController;
	public UILabel uiLabel_Ans;
	
	/// <summary>
	/// The answer text is its own ID, which MultipleChoiceController checks against the question.
	/// </summary>
	private string _ansID;
	
	public void updateAnsLabel(string answer)
	{
		_ansID = answer;
		uiLabel_Ans.text = answer;
	}
	
	void OnClick()
	{
		questionContinueController.clickedAns(_ansID);
	}
}
