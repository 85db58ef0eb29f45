namespace BelneVel.KrcTreeGridLib
{
	/// <summary>
	/// Where to align the text within a cell.
	/// </summary>
	public enum TextAlignment
	{
		/// <summary>
		/// Center alignment.
		/// </summary>
		Center,

		/// <summary>
		/// Left alignment.
		/// </summary>
		Left,

		/// <summary>
		/// Right alignment.
		/// </summary>
		Right,
	}
}
