// The Tiled tileset lines up with the grid codes: tile N of the set is the code gN.
public static class TiledDatabase {
	public static string tilePidFromId( int id ) {
		return "g" + id;
	}
}
