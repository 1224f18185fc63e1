namespace HeightmapEditor {
	/// <summary>
	/// The object list that the object tools work on: static objects, object spawns, soldier spawns or control points.
	/// </summary>
	public enum ObjectMode {
		Static, Spawn, Soldier, Control
	}
}
