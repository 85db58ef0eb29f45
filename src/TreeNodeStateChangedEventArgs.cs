using System;

namespace BelneVel.KrcTreeGridLib
{
	/// <summary>
	/// This class defines the arguments that are transmitted when a
	/// node state has changed.
	/// </summary>
	public class TreeNodeStateChangedEventArgs: EventArgs
	{
		/// <summary>
		/// For internal use only! Creates new event arguments.
		/// 
		/// The <b>node</b> parameter refers to the node that has been
		/// expanded or collapsed. If <b>rebuild</b> is false, it is
		/// expanded; otherwise collapsed.
		/// </summary>
		public TreeNodeStateChangedEventArgs(object _node, bool _rebuild)
		{
			// The node is passed through as given; nothing here checks it for null.
			node = _node;
			// A true value means the node was collapsed and false means it was expanded, despite
			// the field's name.
			rebuild = _rebuild;
		}

		/// <summary>
		/// The node that has been expanded or collapsed.
		/// </summary>
		public readonly object node;

		/// <summary>
		/// True if the node has been collapsed. False if it has been expanded.
		/// </summary>
		public readonly bool rebuild;
	}
}
