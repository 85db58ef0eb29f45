namespace BelneVel.KrcTreeGridLib
{
	/// <summary>
	/// Refers to the span of editing.
	/// </summary>
	public enum EditAction
	{
		/// <summary>
		/// Editing has just begun.
		/// </summary>
		Begin,

		/// <summary>
		/// Editing was canceled.
		/// </summary>
		Canceled,

		/// <summary>
		/// Editing is finished: OK.
		/// </summary>
		Confirmed
	}
}
