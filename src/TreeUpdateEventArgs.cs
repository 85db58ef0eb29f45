using System;

namespace BelneVel.KrcTreeGridLib
{
	/// <summary>
	/// Defines the arguments for a Update event.
	/// </summary>
	public class TreeUpdateEventArgs: EventArgs
	{
		/// <summary>
		/// For internal use only! Creates new event arguments.
		/// </summary>
		/// <param name="_node">The node that has to be rebuild.
		/// If it is null, the whole tree has to be rebuild.</param>
		public TreeUpdateEventArgs(object _node)
		{
			// A null node is a valid value and requests a rebuild of the whole tree rather than
			// one branch.
			node = _node;
		}

		/// <summary>
		/// This field notifies the treegrid, which nodes have to be
		/// rebuild. If it is null, the whole tree is rebuild.
		/// </summary>
		public readonly object node;
	}
}
