/*
 * Stops the dungeon music and plays the crash sound.
 */
using UnityEngine;

public class DungeonPlayerSprite : MonoBehaviour 
{
	public AudioClip crashSound;
	
	public void doFaceplant()
	{
		GlobalAudio.instance.stopDungeonMusic();
		GlobalAudio.instance.playOneShot(crashSound);
	}
}
