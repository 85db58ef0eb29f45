namespace BelneVel.KrcTreeGridLib
{
	/// <summary>
	/// The possible states a node can be in.
	/// </summary>
	public enum NodeState
	{
		/// <summary>
		/// A leaf in the tree: no children exist.
		/// </summary>
		Leaf,

		/// <summary>
		/// Collapsed, but the node was not visited (provider.HasChildren was not called).
		/// </summary>
		CollapsedUnhandled,

		/// <summary>
		/// Collapsed.
		/// </summary>
		Collapsed,

		/// <summary>
		/// Expanded.
		/// </summary>
		Expanded,
	}
}
