/*
 * Holds one email's sender and subject, read from the element's from and subject attributes, and
 * its body, taken from the text of the element's first child.
 */
using UnityEngine;
using System.Xml;

public class EmailInfo
{
	public string sender;
	public string subject;
	public string body;

	public EmailInfo(XmlElement emailDesc) {
		sender = emailDesc.GetAttribute("from");
		subject = emailDesc.GetAttribute("subject");
		string strEnemyColor = GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor);
		string strNeutralColor = GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor);
		// Each [h] marker switches to the enemy color and each [/h] switches back to neutral. The
		// body starts in neutral color, so unmarked text stays neutral.
		body = strNeutralColor + emailDesc.FirstChild.InnerText.Trim().Replace("[h]",strEnemyColor).Replace("[/h]",strNeutralColor);
	}
}
