namespace BelneVel.KrcTreeGridLib
{
	/// <summary>
	/// Handles a request to begin, cancel or confirm the editing of a cell.
	/// </summary>
	public delegate void TreeEditEventHandler(object sender, TreeEditEventArgs e);

	/// <summary>
	/// Handles the expanding or collapsing of a node.
	/// </summary>
	public delegate void TreeNodeStateChangedEventHandler(object sender, TreeNodeStateChangedEventArgs e);

	/// <summary>
	/// Handles a selection that has just changed.
	/// </summary>
	public delegate void TreeSelectionChangedEventHandler(object sender, TreeSelectionChangedEventArgs e);

	/// <summary>
	/// Handles a selection that is about to change.
	/// </summary>
	public delegate void TreeSelectionChangingEventHandler(object sender, TreeSelectionChangingEventArgs e);

	/// <summary>
	/// Handles a change within the tree.
	/// </summary>
	public delegate void TreeUpdateEventHandler(object sender, TreeUpdateEventArgs e);
}
