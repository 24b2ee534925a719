/*
 * Holds the continue questions and times the answer. startCountDown raises OnCountDownUpdated with
 * the seconds left, once a second, and OnCountDownCompleted with the question ID when it reaches
 * zero, unless stopCountDown came first. isAnswerCorrect compares an answer with the question's
 * correct choice.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MultipleChoiceController : MonoBehaviour {
	[Serializable]
	public class MultipleChoiceQA
	{
		public string ID;
		public string question;
		public List<string> choices;
		/// <summary>
		/// Index in choices of the right answer.
		/// </summary>
		public int correctIndex;
	}
	
	public static event Action<int> OnCountDownUpdated;
	public static event Action<string> OnCountDownCompleted;
	
	public List<MultipleChoiceQA> questions;
	
	public int countDownSeconds = 10;
	
	/// <summary>
	/// Each countdown runs only while this still holds the number it started with, so stopping or
	/// starting a new one ends the previous one.
	/// </summary>
	private int _countDownId = 0;
	
	private static MultipleChoiceController _instance;
	
	public static MultipleChoiceController GetInstance()
	{
		return _instance;
	}
	
	void Awake()
	{
		_instance = this;
	}
	
	public IEnumerator startCountDown(string questionId)
	{
		int id = ++_countDownId;
		int secondsLeft = countDownSeconds;
		
		while(id == _countDownId)
		{
			if(OnCountDownUpdated != null)
				OnCountDownUpdated(secondsLeft);
			
			if(secondsLeft <= 0)
			{
				_countDownId++;
				if(OnCountDownCompleted != null)
					OnCountDownCompleted(questionId);
				yield break;
			}
			
			yield return new WaitForSeconds(1f);
			secondsLeft--;
		}
	}
	
	public void stopCountDown()
	{
		_countDownId++;
	}
	
	public bool isAnswerCorrect(string questionId, string answerId)
	{
		for(int i = 0; i < questions.Count; i++)
		{
			if(questions[i].ID == questionId)
				return questions[i].choices[questions[i].correctIndex] == answerId;
		}
		return false;
	}
}
