using UnityEngine;

/// <summary>
/// A popup with a title, a message and two buttons. Each button closes the popup and sends its
/// method to the target.
/// </summary>
public class ConfirmPopup : MonoBehaviour {
	public UILabel title;
	public UILabel message;
	public UILabel yesLabel;
	GameObject target;
	string yesMethod;
	string noMethod;

	public void init(GameObject target,string yesMethod,string noMethod,string title,string message,string yesLabel) {
		this.target=target;
		this.yesMethod=yesMethod;
		this.noMethod=noMethod;
		this.title.text=title;
		this.message.text=message;
		this.yesLabel.text=yesLabel;
	}

	void Yes() {
		close(yesMethod);
	}

	void No() {
		close(noMethod);
	}

	void close(string method) {
		DestroyImmediate(gameObject);
		target.SendMessage(method);
	}
}
