// An object placed on a Tiled map, in pixels, with the grid code of its tile in properties.pid.
[System.Serializable]
public class JSONTilemapObject {
	[System.Serializable]
	public class Properties {
		public string pid;
	}

	public float x;
	public float y;
	public Properties properties;
}
