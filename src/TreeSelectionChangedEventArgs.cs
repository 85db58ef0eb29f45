using System;
using System.Collections;

namespace BelneVel.KrcTreeGridLib
{
	/// <summary>
	/// The event arguments that are transmitted in an event
	/// when a selection has just changed.
	/// </summary>
	public class TreeSelectionChangedEventArgs: EventArgs
	{
		/// <summary>
		/// For internal use only. Creates new event arguments.
		/// </summary>
		/// <param name="_nodes">new list of selected nodes</param>
		public TreeSelectionChangedEventArgs(ArrayList _nodes)
		{
			// The list is wrapped in a TreeSelection; what that wrapper does with it is decided by
			// TreeSelection, whose code lies outside these files.
			Selection = new TreeSelection(_nodes);
		}

		/// <summary>
		/// The current selection.
		/// </summary>
		public readonly TreeSelection Selection;
	}
}
