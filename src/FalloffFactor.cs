namespace HeightmapEditor {
	/// <summary>
	/// How a brush's effect falls off towards its radius.
	/// </summary>
	public enum FalloffFactor {
		None, Linear, Quadratic
	}
}
