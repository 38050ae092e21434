/*
 * Defines a treasure tile that opens only once. While it is unopened, a key prompt shows when the
 * player is next to it and last moved toward it. On chat it either grants its spell or, if the
 * player already has that spell, pays backupMoney instead. The trap callbacks set the opened
 * sprite and, after a short delay, set the state back to Running and clear the trap window's
 * buttons.
 */
using UnityEngine;

public class DungeonChest : ActiveDungeonTile {
	
	public SpriteRenderer chatKeyPrompt;
	protected bool _opened;
	public Sprite openedSprite;
	public string newSpellToGrant;
	public int backupMoney = 50;
	
	public override void init ()	{
		base.init();
		type = DungeonTile.TREASURE;
	}


	// Update is called once per frame
	public virtual void Update () {
		if (chatKeyPrompt != null){
			// The prompt is hidden once the chest is opened or while the player cannot move.
			if (!_opened && DungeonManager.instance.playerCanMove){
				bool shouldActivate = false;
				foreach (DungeonManager.Dir dir in DungeonManager.cardinalDirs){
					Vector2 boundary = DungeonManager.pointFromDir(_gridPos, dir);
					if (DungeonManager.instance.inGrid(boundary)){
						DungeonTile tile = DungeonManager.instance.creatureAtPoint(boundary);
						// The loop stops at the first neighbouring player. The player must have
						// last moved toward the chest; for example, a player on the tile above
						// must have last moved Down.
						if (tile != null && tile.hasType(DungeonTile.PLAYER)){
							DungeonPlayer p = tile as DungeonPlayer;
							if (dir == DungeonManager.Dir.Up){
								shouldActivate = p.lastMoveDir == ActiveDungeonTile.Dir.Down;
							} else if (dir == DungeonManager.Dir.Right){
								shouldActivate = p.lastMoveDir == ActiveDungeonTile.Dir.Left;
							} else if (dir == DungeonManager.Dir.Down){
								shouldActivate = p.lastMoveDir == ActiveDungeonTile.Dir.Up;
							} else if (dir == DungeonManager.Dir.Left){
								shouldActivate = p.lastMoveDir == ActiveDungeonTile.Dir.Right;
							}
							break;
						}
					}
				}
				chatKeyPrompt.gameObject.SetActive(shouldActivate);
			} else {
				chatKeyPrompt.gameObject.SetActive(false);
			}
		}
	}
	
	public override void onChat(){
		if (_opened){
			return;
		}
		// Marked opened before the reward is given, so any later chat returns at once.
		_opened = true;
		_spriteRender.sprite = openedSprite;
		
		// If the player already has the spell, they get money and a chat message instead of the
		// spell.
		if (DungeonManager.instance.hasSpellCurrently(newSpellToGrant)){
			DungeonManager.instance.playerMoney += backupMoney;
			DungeonManager.instance.spawnNeutralFlyText(transform.position, string.Format("+${0}", backupMoney), DungeonManager.instance.playerMoneyText.gameObject, new Vector2(2.0f, -0.4f));
			ChatWindow.val0 = backupMoney.ToString ();
			DungeonManager.instance.activateChatWindow ("GeneralChat/free_money");
		} else {
				GlobalManager.instance.justEarnedSpell(newSpellToGrant);
				DungeonManager.instance.currentState = DungeonManager.GameState.Text;
				_spriteRender.sprite = openedSprite;
				DungeonManager.instance.spellGainWindow.activateWindow(newSpellToGrant, true, false);
		}
		
	}
	
	//from trap manager
	
	public void trapWindowClosed(){
		_spriteRender.sprite = openedSprite;
		// finishTrapWindowClosed runs 0.35 s later. Invoke finds it by name, so renaming the
		// method breaks this call.
		Invoke ("finishTrapWindowClosed", 0.35f);
	}
	
	public void finishTrapWindowClosed(){
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		DungeonManager.instance.trapWindow.purgeAllButtons();
	}
	
}
