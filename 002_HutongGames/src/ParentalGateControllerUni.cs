/*
 * Parental gate that asks an arithmetic question. Awake draws three distinct numbers from 1 to
 * maxValue into the answer buttons, picks one as the answer and writes a sum or difference equal
 * to it. Each ParentalGateSelectAnswer reads its label in Start and passes it to SelectAnswer.
 * SelectAnswer compares the strings and reports success, close or reject, once.
 */
using System;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

[DisallowMultipleComponent]
public class ParentalGateControllerUni : BaseParentalGateController {
	#region Variables

	public GameObject question;
	public GameObject answers;

	private string _answer;
	private bool _answerDone;
	private int _trueAnswer;

	public int maxValue = 10;
	#endregion

	#region Actions
	public void SelectAnswer(string answer) {
		if (_answerDone || _isDestroying) {
			return;
		}
		MgAudioHelper.Click();

		_answerDone = true;
		if (answer == _answer) {
			OnParentalGateSuccess(this);
		}
		else if (answer == "Close") {
			OnParentalGateClose(this);
		}
		else {
			OnParentalGateReject(this);
		}

		// Set before Destroy, so Escape later in this frame cannot raise a second result.
		_isDestroying = true;
		UnityEngine.Object.Destroy(gameObject);
	}
	#endregion

	#region MonoBehaviour
	private void Awake() {
		string analyticsKey = AnalyticsKey.Create(new RennoviaAnalyticsKey("pg", "MaxValue").SetStore());
		// The inspector value is the default when the remote setting is absent.
		maxValue = RemoteSettings.GetInt(analyticsKey, maxValue);

		Random.InitState((int)Time.time);
		GlobalSingletonBehaviour<AppState>.instance.uiViewMode |= CyreDorUIViewMode.ParentalGateView;

		if (question == null) {
			question = gameObject.FindChild("questionBanner");
		}

		if (answers == null) {
			answers = gameObject.FindChild("buttons");
		}

		GenerateNums();
		GenerateQuestion();
		TouchKit.enabledGestureRecognizers(false);
	}

	private void GenerateNums() {
		// generate random number
		int numSpinsDone = 0;
		int[] generatedNum = new int[3];
		int generatedRandomNumber = 0;
		// Needs maxValue of at least 3, because the loop advances only when it draws a value not
		// already taken. Each number goes into the first child of one of the first three children
		// of answers.
		while (numSpinsDone < 3) {
			DateTime dt = DateTime.Now;
			Random.InitState(dt.Millisecond);
			generatedRandomNumber = Random.Range(1, maxValue + 1);
			if (!generatedNum.Contains(generatedRandomNumber)) {
				generatedNum[numSpinsDone] = generatedRandomNumber;
				answers.transform.GetChild(numSpinsDone).GetChild(0).GetComponent<TextMeshPro>().text = generatedRandomNumber.ToString();

				++numSpinsDone;
			}
		}
		Random.InitState(DateTime.Now.Millisecond);

		_trueAnswer = generatedNum[Random.Range(0, 3)];
		_answer = _trueAnswer.ToString();
	}

	private void GenerateQuestion() {
		DateTime dt = DateTime.Now;
		Random.InitState(dt.Millisecond);
		int first = 0;
		int second = 0;
		string sign = string.Empty;
		// Integer halving decides the operator. With maxValue 10, an answer of 4 gives
		// subtraction, with first drawn from 5..10 (say 9) giving "9-5=?". An answer of 7 gives
		// addition, with first drawn from 1..6 (say 3) giving "3+4=?". Either way both operands
		// stay at least 1.
		if (_trueAnswer <= maxValue / 2) {
			first = Random.Range(_trueAnswer + 1, maxValue + 1);
			second = first - _trueAnswer;
			sign = "-";
		}
		else {
			first = Random.Range(1, _trueAnswer);
			second = _trueAnswer - first;
			sign = "+";
		}

		question.GetComponent<TextMeshPro>().text = first + sign + second + "=?";
	}

	private void OnDestroy() {
		GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~CyreDorUIViewMode.ParentalGateView;

		TouchKit.enabledGestureRecognizers(true);
	}

	#endregion
}
public class ParentalGateSelectAnswer : BaseSelectedButtonWidget {

	#region Variables

	public GameObject parentalGateController = null;

	private ParentalGateControllerUni _controller;

	public bool isCloseButton = false;

	private string _answer = string.Empty;

	#endregion

	#region BaseSelectedButtonWidget

	protected override void DoAction() {

		if (_controller != null) {
			_controller.SelectAnswer(_answer);
		}
	}
	#endregion

	#region Action
	private void TouchAction() {
		MgAudioHelper.Click();
		DoAction();
	}
	#endregion

	#region MonoBehaviour

	private void Start() {
		if (parentalGateController != null) {
			_controller = parentalGateController.GetComponent<ParentalGateControllerUni>();
		}

		if (isCloseButton) {
			_answer = "Close";
		}
		else {
			TextMeshPro textMeshPro = null;
			if (gameObject.transform.childCount > 0) {
				textMeshPro = gameObject.transform.GetChild(0).GetComponent<TextMeshPro>();
			}
			if (textMeshPro != null) {
				// Start runs after the controller's Awake has written the numbers, so the label
				// holds the generated value that SelectAnswer compares against.
				_answer = textMeshPro.text;
			}
		}
	}    
	#endregion
}
