using System;

namespace BelneVel.KrcTreeGridLib
{
	/// <summary>
	/// Defines the arguments that are transmitted if a cell
	/// has to be edited.
	/// </summary>
	public class TreeEditEventArgs: EventArgs
	{
		/// <summary>
		/// Creates new event arguments. For internal use only.
		/// </summary>
		/// <param name="_action">begin, abort or confirm call&ndash;on edits.</param>
		/// <param name="_node">node it refers to</param>
		/// <param name="_col">column it refers to</param>
		public TreeEditEventArgs(EditAction _action, object _node, int _col)
		{
			// Action, Node and Column are readonly and fixed at construction.
			Action = _action;
			Node = _node;
			// CellValue and Accepted stay writable so a handler can return its answer through
			// them. Accepted starts as false, so a handler that leaves it unset declines the edit.
			Column = _col;
		}

		/// <summary>
		/// begin, abort or confirm call&ndash;on edits refers to this
		/// node.
		/// </summary>
		public readonly object Node;

		/// <summary>
		/// The action that is being sent (Begin/Canceled/Confirmed).
		/// </summary>
		public readonly EditAction Action;

		/// <summary>
		/// The column this refers to.
		/// </summary>
		public readonly int Column;

		/// <summary>
		/// The new value of the selected node and column.
		/// </summary>
		public object CellValue;

		/// <summary>
		/// This value determines if the editing should be confirmed
		/// or canceled in the treegrid. For full functionality as an editable
		/// tree, an application should always mark the new value of a cell
		/// as <b>Confirmed</b> (or not editable at all).
		/// </summary>
		public bool Accepted;
	}
}
