using System;

namespace BelneVel.KrcTreeGridLib
{
	/// <summary>
	/// Flags that define how a single cell is controlled.
	/// </summary>
	[Flags]
	public enum CellFlags
	{
		/// <summary>
		/// No special flags. Reject all edit requests; draw a static text.
		/// </summary>
		None,

		/// <summary>
		/// The cell contains text. Allow editing in a edit box.
		/// </summary>
		TypeText,

		/// <summary>
		/// The cell contains a string out of a list. Offer a combo box
		/// as editor.
		/// </summary>
		TypeList,

		/// <summary>
		/// The cell contains only a picture. Don't try to find a text
		/// to draw.
		/// </summary>
		TypePicture,

		/// <summary>
		/// The column contains a custom control. Use the treegrid only
		/// for layout.
		/// </summary>
		TypeControl,

		/// <summary>
		/// Cell is covered by the previous cell.
		/// </summary>
		TypeCovered = 15,

		/// <summary>
		/// Allow editing.
		/// </summary>
		Editable = 0x0100,

		/// <summary>
		/// Draw the image in addition.
		/// </summary>
		HasImage = 0x0200,

		/// <summary>
		/// Stop OnCustomizeStyle calls.
		/// </summary>
		CustomStyle = 0x0400,
	}
}
