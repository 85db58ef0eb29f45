namespace BelneVel.KrcTreeGridLib {
	/// <summary>
	/// Extra information on a model row.
	/// </summary>
	internal class RowTag {
		#region Constructors
		/// <summary>
		/// Creates a new hierarchy tag.
		/// </summary>
		/// <param name="node">Node represented by this row.</param>
		/// <param name="depth">Tree depth of the node.</param>
		/// <param name="state">Node state.</param>
		internal RowTag(object node, int depth, NodeState state) {
			// Depth and node are fixed for the tag's life; only state and the row links change
			// later.
			this.node = node;
			this.depth = depth;
			this.state = state;
		} // end of RowTag()
		#endregion

		#region Internal state
		/// <summary>
		/// Gets the node represented by this row.
		/// </summary>
		internal object Node {
			get { return node; }
		} // end of Node()

		/// <summary>
		/// Gets the depth of this node.
		/// </summary>
		internal int Depth {
			get { return depth; }
		} // end of Depth()

		/// <summary>
		/// Gets or sets the node's state.
		/// </summary>
		internal NodeState State {
			get { return state; }
			set { state = value; }
		} // end of State()

		/// <summary>
		/// Gets or sets the row index of the next row.
		/// </summary>
		internal int NextRow {
			get { return nextRow; }
			set { nextRow = value; }
		} // end of NextRow()

		/// <summary>
		/// Gets or sets the row index of the parent row.
		/// </summary>
		internal int ParentRow {
			get { return parentRow; }
			set { parentRow = value; }
		} // end of ParentRow()

		/// <summary>
		/// Gets or sets if this row is the last child of its parent.
		/// </summary>
		internal bool IsLast {
			get { return isLast; }
			set { isLast = value; }
		} // end of IsLast()
		#endregion

		#region Utility methods
		/// <summary>
		/// Creates a prefix string showing the depth and state of this row.
		/// </summary>
		internal string MakePrefix() {
			// Debug-style prefix, two spaces per depth level, e.g. depth 2 and expanded gives "
			// [E] ".
			string prefix = new string(' ', Depth * 2);
			prefix += '[';
			switch (State) {
			case NodeState.Leaf:
				prefix += 'L';
				break;
			case NodeState.CollapsedUnhandled:
				prefix += 'c';
				break;
			case NodeState.Collapsed:
				prefix += 'C';
				break;
			case NodeState.Expanded:
				prefix += 'E';
				break;
			} // end switch
			prefix += "] ";
			return prefix;
		} // end of MakePrefix()
		#endregion

		#region Internal data
		private object node;
		private int depth;
		private NodeState state;
		internal bool isLast;
		/// <summary>
		/// -1 means no next row or no parent row; MakePrefixTokens treats a negative ParentRow as a
		/// root.
		/// </summary>
		internal int nextRow = -1;
		internal int parentRow = -1;
		#endregion
	} // end of class RowTag
} // end of namespace
