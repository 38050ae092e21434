/*
 * Loads an email from an XML text asset in Resources into an EmailInfo. It shows the sender and
 * subject with enemy-colored labels and neutral-colored values, and hands the EmailInfo to the
 * parent ComputerWindow when pressed.
 */
using UnityEngine;
using System.Xml;

public class EmailButton : MonoBehaviour {
	public tk2dTextMesh emailText;

	protected ComputerWindow _window;
	protected EmailInfo _ourEmailInfo;

	void Awake() {
		_window = GetComponentInParent<ComputerWindow>();
	}

	public void applyEmailInfo(string emailFilename) {
		TextAsset textAsset = Resources.Load<TextAsset>(emailFilename);
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(textAsset.text);
		// The document's first child node must be the email element. A node of another kind there,
		// such as an XML declaration, makes the cast yield null.
		_ourEmailInfo = new EmailInfo(doc.FirstChild as XmlElement);
		string strEnemyColor = GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor);
		string strNeutralColor = GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor);
		emailText.text = string.Format("{0}From: {1}{2} {3}Subject: {4}{5}",strEnemyColor,strNeutralColor,_ourEmailInfo.sender,strEnemyColor,strNeutralColor,_ourEmailInfo.subject);
	}

	public void emailButtonPressed() {
		_window.emailButtonPressed(_ourEmailInfo);
	}
}
