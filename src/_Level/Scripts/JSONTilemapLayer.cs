// One layer of a Tiled map: "tilelayer" with data (tile ids by row from the top), or "objectgroup" with objects.
[System.Serializable]
public class JSONTilemapLayer {
	public string type;
	public int[] data;
	public JSONTilemapObject[] objects;
}
