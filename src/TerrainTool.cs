namespace HeightmapEditor {
	/// <summary>
	/// Tool options for the editor brush.
	/// </summary>
	public enum TerrainTool {
		/// <summary>
		/// Values are explicit, so reordering members leaves each tool's number unchanged.
		/// </summary>
		Increase=0,
		Decrease=1,
		Smooth=2,
		Flatten=3,
		Roughen=4,
		Fractal=5,
		Sharpen=6,
		Info=7
	}
	
	/// <summary>
	/// Mouse usage modes.
	/// </summary>
	public enum MouseMode { 
		Select=0,
		Add=1,
		Remove=2,
		Modify=3
	}
}
