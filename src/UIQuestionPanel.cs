/*
 * Sets up a question dialog from inspector-assigned parts: a question text and a yes/no button
 * pair. Callers can read the buttons and change the question, the button labels and the button
 * states.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuestionPanel : UIPanelBase {
	[SerializeField] Button button_yes = null;
	[SerializeField] Button button_no = null;
	[SerializeField] Text txt_question = null;
	[SerializeField] bool enableButtonNo = true;
	[SerializeField] bool enableButtonYes = true;
	public UIQuestionPanel() {}

	public Button GetButtonYes() {
		return button_yes;
	}

	public Button GetButtonNo() {
		return button_no;
	}

	/// <summary>
	/// Does nothing if no yes button is assigned. The enable flag switches only the Button
	/// component, so the button stays on screen. The label is the first Text found on the button or
	/// its children, and it is left alone if none exists.
	/// </summary>
	public void UpdateButtonYes(bool enable = true, string text = "Да", bool interactable = true) {
		if(button_yes == null) {
			return;
		}
		button_yes.enabled = enable;
		button_yes.interactable = interactable;
		Text txt_button_yes = button_yes.GetComponentInChildren<Text>();
		if(txt_button_yes != null) {
			txt_button_yes.text = text;
		}
	}

	/// <summary>
	/// Repeats the UpdateButtonYes steps for the no button, with its own default label.
	/// </summary>
	public void UpdateButtonNo(bool enable = true, string text = "Нет", bool interactable = true) {
		if(button_no == null) {
			return;
		}
		button_no.enabled = enable;
		button_no.interactable = interactable;
		Text txt_button_no = button_no.GetComponentInChildren<Text>();
		if(txt_button_no != null) {
			txt_button_no.text = text;
		}
	}

	/// <summary>
	/// Does nothing when no question Text is assigned.
	/// </summary>
	public void UpdateQuestion(string text) {
		if(txt_question == null) {
			return;
		}
		txt_question.text = text;
	}
}
