// A map saved by Tiled as JSON, as JsonUtility reads it.
[System.Serializable]
public class JSONTilemap {
	public int width;
	public int height;
	public JSONTilemapLayer[] layers;
}
