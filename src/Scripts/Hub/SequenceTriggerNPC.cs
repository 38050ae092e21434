/*
 * Records its trigger on the first chat, marks the NPC as chatted on later chats, and runs the
 * base chat either way.
 */
using UnityEngine;

public class SequenceTriggerNPC : DungeonNPC
{
	public string onChatSequenceTrigger;
	
	public override void onChat()
	{
		if (GlobalManager.instance.haveWeSeenSequenceTrigger(onChatSequenceTrigger))
		{
			_haveChatted = true;
		}
		else
		{
			GlobalManager.instance.justSawSequenceTrigger(onChatSequenceTrigger);
		}
		
		base.onChat();
	}
}
