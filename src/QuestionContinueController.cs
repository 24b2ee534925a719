/*
 * Drives the timed question screen: updateQuestion shows a question, builds one answer button per
 * choice and starts the shared countdown in MultipleChoiceController, whose static events refresh
 * the countdown label and end the run on timeout. clickedAns asks that controller whether the
 * chosen answer is right, then either continues the game or goes to the mission report, and stops
 * the countdown either way. closeQuestionPage destroys the buttons built for the last question.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;


public class QuestionContinueController : MonoBehaviour {

    public GameController gameController;
    
    public GameObject go_btn;
    public UILabel uiLabel_question;
    public UILabel uiLabel_CountDown;

    /// <summary>
    /// Set by updateQuestion; clickedAns needs its ID to check answers, so it must not be called
    /// before a question has been shown.
    /// </summary>
    public MultipleChoiceController.MultipleChoiceQA currentQA;

    public UIGrid uiGrid_Ans;

    /// <summary>
    /// Rebuilt by createBtn for every question so that resetBtn can destroy exactly those buttons.
    /// </summary>
    List<GameObject> list_btn = new List<GameObject>(); 

	// Use this for initialization
	void Awake () {
        this.addListener();
	}

    /// <summary>
    /// The events are static and outlive this object, so the matching removal in OnDestroy keeps a
    /// destroyed screen from receiving countdown calls.
    /// </summary>
    void addListener()
    {
        MultipleChoiceController.OnCountDownUpdated += this.onCountDownUpdated;
        MultipleChoiceController.OnCountDownCompleted += this.onCountDownCompleted;

    }
    void removeListener()
    {
        MultipleChoiceController.OnCountDownUpdated -= this.onCountDownUpdated;
        MultipleChoiceController.OnCountDownCompleted -= this.onCountDownCompleted;

    }

    void OnDestroy()
    {
        this.removeListener();

    }

    void onCountDownUpdated(int secondsLeft)
    {
        this.updateCountDownLabel(secondsLeft);
    }



    /// <summary>
    /// Timeout is treated the same as a wrong answer: the run ends.
    /// </summary>
    void onCountDownCompleted(string questionId)
    {
        gameController.toMissionReport();        
    }
    void updateCountDownLabel(int secondsLeft)
    {
        uiLabel_CountDown.text = secondsLeft.ToString();
    }
  

    #region button action

    /// <summary>
    /// The buttons are built before the countdown starts, so the player never loses time while
    /// choices are still missing.
    /// </summary>
    public void updateQuestion(MultipleChoiceController.MultipleChoiceQA mcqa)
    {
        currentQA = mcqa;
        uiLabel_question.text = mcqa.question;
        this.createBtn();
        StartCoroutine(MultipleChoiceController.GetInstance().startCountDown(
            currentQA.ID));
        
    }
    public void clickedAns(string ansID)
    {
        bool isCorrect = MultipleChoiceController.GetInstance().isAnswerCorrect(
            currentQA.ID, ansID);
        if (isCorrect)
        {
            gameController.continueGame();
        }
        else
        {
            gameController.toMissionReport();
        }


        // Runs after either branch, so the timeout event cannot also fire for a question already
        // answered.
        MultipleChoiceController.GetInstance().stopCountDown();
    }
    #endregion


    /// <summary>
    /// Each prefab copy is parented to the grid with a reset position and unit scale, so Reposition
    /// can lay all buttons out in choice order.
    /// </summary>
    void createBtn()
    {
        list_btn = new List<GameObject>();
        int length = currentQA.choices.Count;
        for (int i = 0; i < length; i++)
        {
            GameObject btn = (GameObject)Instantiate(go_btn);
            btn.transform.parent = uiGrid_Ans.transform;
            btn.transform.localPosition = Vector3.zero;
            btn.transform.localScale = Vector3.one;

            QuestionBtn qb = btn.GetComponent<QuestionBtn>();
            qb.updateAnsLabel( currentQA.choices[i]);

            list_btn.Add(btn);

        }
        uiGrid_Ans.Reposition();
    }



    public void closeQuestionPage( )
    {
        this.resetBtn();
    }

    void resetBtn()
    {
        if (list_btn.Count == 0)
            return;

        for (int i = (list_btn.Count - 1); i >= 0; i--)
        {
            Destroy(list_btn[i]);

        }
    }

}
