/*
 * The continue offer's page. Each time the offer shows, it points its purchase button at the pack
 * that covers the continue price and asks one of MultipleChoiceController's questions at random;
 * when the offer closes, however it was answered, the question's answer buttons are cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContinueOfferController : MonoBehaviour {
	public GameController gameController;
	public QuestionContinueController questionContinueController;
	public IAPBtn continueIAPBtn;
	
	void OnEnable () {
		gameController.setContinueIAPBtn(continueIAPBtn);
		List<MultipleChoiceController.MultipleChoiceQA> questions = MultipleChoiceController.GetInstance().questions;
		questionContinueController.updateQuestion(questions[Random.Range(0, questions.Count)]);
	}
	
	void OnDisable () {
		questionContinueController.closeQuestionPage();
	}
}
