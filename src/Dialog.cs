/*
 * Single-instance dialog. ShowDialog sets the text, always shows OK, shows Cancel only for
 * Cancel_Ok, and stores a callback. OnOk hides the dialog and then runs that callback, while
 * OnCancel just hides it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour
{
	public static Dialog Instance { get; private set; }

	public Image DialogPanel;
	public Text Title;
	public Text Message;
	public Button OkButton;
	public Button CancelButton;

	Action action;

	void Awake()
	{
		Instance = this;
	}

	public void ShowDialog(string title, string message, eDialogButton buttons, Action action)
	{
		this.action = action;
		Title.text = title;
		Message.text = message;
		OkButton.gameObject.SetActive(true);
		CancelButton.gameObject.SetActive(buttons == eDialogButton.Cancel_Ok);
		DialogPanel.gameObject.SetActive(true);
	}

	public void OnOk()
	{
		// The callback is copied first because OnCancel clears the field. A callback that opens
		// another dialog therefore keeps its new action.
		Action a = action;
		OnCancel();
		if (a != null)
		{
			a();
		}
	}

	public void OnCancel()
	{
		action = null;
		DialogPanel.gameObject.SetActive(false);
	}
}
