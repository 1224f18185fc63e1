namespace HeightmapEditor {
	/// <summary>
	/// What the editor is working on: the terrain or the map objects.
	/// </summary>
	public enum EditorMode {
		Terrain, Objects
	}
}
