namespace HeightmapEditor {
	/// <summary>
	/// What a left click does in object mode.
	/// </summary>
	public enum ObjectTool {
		Info, Add, Remove, Position, Rotation, Scale
	}
}
