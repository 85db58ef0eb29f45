using System.Collections;

namespace BelneVel.KrcTreeGridLib
{
	/// <summary>
	/// The event arguments that are transmitted in an event
	/// when a selection is just about to change. The sender
	/// can determine the current selection and evaluate choices
	/// if the selection actually changes.
	/// </summary>
	public class TreeSelectionChangingEventArgs: TreeSelectionChangedEventArgs
	{
		/// <summary>
		/// For internal use only! Creates new event arguments.
		/// </summary>
		/// <param name="_old">old selection list</param>
		/// <param name="_new">new selection list</param>
		public TreeSelectionChangingEventArgs(ArrayList _old, ArrayList _new): base(_old)
		{
			// The base constructor receives the old list, so Selection holds the current selection
			// and NewSelection the one proposed.
			NewSelection = new TreeSelection(_new);
		}

		/// <summary>
		/// The new selection, if it should be selected.
		/// </summary>
		public readonly TreeSelection NewSelection;
	}
}
