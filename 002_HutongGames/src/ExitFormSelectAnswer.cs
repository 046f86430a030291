/*
 * Button that passes its configured Answer to the ExitFormControllerUni found on
 * ExitFormController in Start. With no object or no component there, DoAction does nothing.
 */
using UnityEngine;

public class ExitFormSelectAnswer : BaseSelectedButtonWidget  {

	public enum ExitFormAnswerType {CloseForm = 0, ExitGame = 1}

	public GameObject ExitFormController = null;

	ExitFormControllerUni _controller;
	public ExitFormAnswerType Answer = ExitFormAnswerType.CloseForm;

	protected override void DoAction() {
		if (_controller != null) {
			_controller.SelectAnswer(Answer);
		}
	}

	void TouchAction() {
		MgAudioHelper.Click();
		DoAction();
	}

	void Start() {

		if (ExitFormController != null) {
			_controller = ExitFormController.GetComponent<ExitFormControllerUni>();
		}
	}

}
