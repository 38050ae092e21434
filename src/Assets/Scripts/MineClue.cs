using UnityEngine;

// A minesweeper number: once revealed it shows how many enemies stand on the eight cells around it.
public class MineClue : MonoBehaviour {
  public int clueNumber;
  public int gridX;
  public int gridY;
  public bool hidden = true;
  public tk2dTextMesh clueText;

  public void revealClue() {
    hidden = false;
    clueNumber = 0;
    foreach (DungeonEnemy enemy in DungeonManager.instance.enemies) {
      int dx = (int)Mathf.Abs(enemy.gridPos.x - gridX);
      int dy = (int)Mathf.Abs(enemy.gridPos.y - gridY);
      if (dx <= 1 && dy <= 1 && dx + dy > 0) {
        clueNumber++;
      }
    }
    clueText.text = clueNumber > 0 ? clueNumber.ToString() : "";
    clueText.gameObject.SetActive(true);
  }

  public void hideClue() {
    hidden = true;
    clueText.gameObject.SetActive(false);
  }
}
