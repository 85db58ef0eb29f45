using System;

namespace BelneVel.KrcTreeGridLib
{
	/// <summary>
	/// Defines a tree style.
	/// </summary>
	[Flags]
	public enum TreeStyle
	{
		/// <summary>
		/// No tree layout, just indent nodes but don't draw branch lines or buttons.
		/// </summary>
		None,

		/// <summary>
		/// Use dotted lines to draw branch lines.
		/// </summary>
		DotLines,

		/// <summary>
		/// Use lines that connect the nodes.
		/// </summary>
		FullLines,

		/// <summary>
		/// Draw a button at each node level.
		/// </summary>
		Buttons = 16,
	}
}
