namespace HeightmapEditor {
	/// <summary>
	/// The kind of file a heightmap is read from.
	/// </summary>
	public enum FileType {
		BF1942, Raw8Bit, Bitmap
	}
}
