using System;
using System.ComponentModel;

namespace BelneVel.KrcTreeGridLib {
	#region TreeEditEventArgs
	/// <summary>
	/// Handles start and end of an editing action.
	/// </summary>
	public class TreeEditEventArgs : EventArgs {
		/// <summary>
		/// Creates a new set of edit event arguments.
		/// </summary>
		/// <param name="action">Edit action.</param>
		/// <param name="editNode">Data edited.</param>
		public TreeEditEventArgs(EditAction action, Object editNode) {
			// EditNode may be null; for EditEnded its value carries no meaning.
			this.action = action;
			this.editNode = editNode;
		} // end of TreeEditEventArgs()

		/// <summary>
		/// Gets the presented edit action.
		/// </summary>
		public EditAction Action {
			get { return action; }
		} // end of Action

		/// <summary>
		/// Gets the data edited for a <see cref="TreeGridControl.EditData"/>.
		/// Unspecified for a <see cref="TreeGridControl.EditEnded"/>.
		/// </summary>
		public Object EditNode {
			get { return editNode; }
		} // end of EditNode

		private EditAction action;
		private Object editNode;
	} // end of class TreeEditEventArgs
	#endregion

	#region TreeNodeStateChangedEventArgs
	/// <summary>
	/// Data associated with on a node state change event.
	/// </summary>
	public class TreeNodeStateChangedEventArgs : EventArgs {
		/// <summary>
		/// Creates a new set of event arguments.
		/// </summary>
		/// <param name="node">Changed node.</param>
		/// <param name="newState">New state for the node.</param>
		public TreeNodeStateChangedEventArgs(Object node,
			NodeState newState) {
			// Raising this event does not change the node; the handler accepts the new state
			// through the model.
			this.node = node;
			this.newState = newState;
		} // end of TreeNodeStateChangedEventArgs()

		/// <summary>
		/// Gets the node which was changed.
		/// </summary>
		public Object Node {
			get { return node; }
		} // end of Node

		/// <summary>
		/// Gets the new node state. Be sure to call
		/// <see cref="TreeListModel.SetNodeState"/> to accept the new state.
		/// </summary>
		public NodeState NewState {
			get { return newState; }
		} // end of NewState

		private Object node;
		private NodeState newState;
	} // end of class TreeNodeStateChangedEventArgs
	#endregion

	#region TreeSelectionChangedEventArgs
	/// <summary>
	/// Data associated with a change in tree grid selection.
	/// </summary>
	public class TreeSelectionChangedEventArgs : EventArgs {
		/// <summary>
		/// Creates a new set of event arguments.
		/// </summary>
		/// <param name="selectedNode">Selected node.</param>
		public TreeSelectionChangedEventArgs(Object selectedNode) {
			this.selectedNode = selectedNode;
		} // end of TreeSelectionChangedEventArgs()

		/// <summary>
		/// Gets the selected node.
		/// </summary>
		public Object SelectedNode {
			get { return selectedNode; }
		} // end of SelectedNode

		private Object selectedNode;
	} // end of class TreeSelectionChangedEventArgs
	#endregion

	#region TreeSelectionChangingEventArgs
	/// <summary>
	/// Data associated with a pending change in tree grid selection.
	/// </summary>
	public class TreeSelectionChangingEventArgs : CancelEventArgs {
		/// <summary>
		/// Creates a new set of event arguments. This constructor is called
		/// when all currently selected rows are requested to be deselected.
		/// </summary>
		/// <param name="cancel"><c>true</c> iff selection change should be
		/// rejected.</param>
		/// <param name="nodeToSelect">Node requested to be selected,
		/// or <c>null</c> for multiple deselection.</param>
		public TreeSelectionChangingEventArgs(bool cancel,
			Object nodeToSelect) : base(cancel) {
			// With this overload SelectedNode stays null, which marks a request to deselect all
			// rows.
			this.nodeToSelect = nodeToSelect;
		} // end of TreeSelectionChangingEventArgs()

		/// <summary>
		/// Creates a new set of event arguments. This constructor
		/// is called when only a specific row is to be deselected.
		/// </summary>
		/// <param name="cancel"><c>true</c> iff selection change should be
		/// rejected.</param>
		/// <param name="selectedNode">Node currently selected.</param>
		/// <param name="nodeToSelect">Node requested to be selected,
		/// or <c>selectedNode</c> for single deselection.</param>
		public TreeSelectionChangingEventArgs(bool cancel,
			Object selectedNode, Object nodeToSelect) : base(cancel) {
			// Passing the same object for both nodes marks a single-row deselection.
			this.selectedNode = selectedNode;
			this.nodeToSelect = nodeToSelect;
		} // end of TreeSelectionChangingEventArgs()

		/// <summary>
		/// Gets the node currently selected, or <c>null</c> iff
		/// all currently selected nodes have to be deselected.
		/// </summary>
		public Object SelectedNode {
			get { return selectedNode; }
		} // end of SelectedNode()

		/// <summary>
		/// Gets the node requested to be selected, or the selected
		/// node for single deselection.
		/// </summary>
		public Object NodeToSelect {
			get { return nodeToSelect; }
		} // end of NodeToSelect()

		private Object selectedNode;
		private Object nodeToSelect;
	} // end of class TreeSelectionChangingEventArgs
	#endregion

	#region TreeUpdateEventArgs
	/// <summary>
	/// Settings for an update of a tree grid control.
	/// </summary>
	public class TreeUpdateEventArgs : EventArgs {
		#region Enumeration UpdateType
		/// <summary>
		/// Options for updates of <see cref="TreeGridControl"/>.
		/// </summary>
		internal enum UpdateType {
			/// <summary>Single cell.</summary>
			Cell,
			/// <summary>Row with given node.</summary>
			Node,
			/// <summary>Only selected row.</summary>
			SelectedRow,
			/// <summary>All visible cells.</summary>
			VisibleCells,
			/// <summary>Structure of the tree grid, e.g. node insertion.</summary>
			Structure,
			/// <summary>Columns were changed.</summary>
			Columns,
			/// <summary>Total refresh.</summary>
			All
		} // end of enumeration UpdateType
		#endregion

		#region Static factory methods
		/// <summary>
		/// Refreshes the cell belonging to the given node and column.
		/// </summary>
		/// <param name="nodeUpdate">Updated tree node.</param>
		/// <param name="col">Column to update.</param>
		public static TreeUpdateEventArgs Cell(Object nodeUpdate, int col) {
			// This factory builds a Node update, not a Cell update, and keeps col in UpdateColumn,
			// so the Cell enum value is never produced here.
			return new TreeUpdateEventArgs(UpdateType.Node, nodeUpdate, col);
		} // end of Cell()

		/// <summary>
		/// Refreshes the row belonging to the given node.
		/// </summary>
		/// <param name="nodeUpdate">Updated tree node.</param>
		public static TreeUpdateEventArgs Node(Object nodeUpdate) {
			// -1 as the column means the whole row.
			return new TreeUpdateEventArgs(UpdateType.Node, nodeUpdate, -1);
		} // end of Node()

		/// <summary>
		/// Refreshes only the selected row in the tree grid.
		/// </summary>
		public static TreeUpdateEventArgs SelectedRow() {
			// Update types without a node carry null and column -1.
			return new TreeUpdateEventArgs(UpdateType.SelectedRow, null, -1);
		} // end of SelectedRow()

		/// <summary>
		/// Refreshes all visible cells in the tree grid.
		/// </summary>
		public static TreeUpdateEventArgs VisibleCells() {
			return new TreeUpdateEventArgs(UpdateType.VisibleCells, null, -1);
		} // end of VisibleCells()

		/// <summary>
		/// Recalculates the tree structure and refreshes all visible cells.
		/// </summary>
		public static TreeUpdateEventArgs Structure() {
			return new TreeUpdateEventArgs(UpdateType.Structure, null, -1);
		} // end of Structure()

		/// <summary>
		/// Recalculates the column widths and refreshes all visible cells.
		/// </summary>
		public static TreeUpdateEventArgs Columns() {
			return new TreeUpdateEventArgs(UpdateType.Columns, null, -1);
		} // end of Columns()

		/// <summary>
		/// Recalculates the tree structure and then the column widths and
		/// refreshes all visible cells.
		/// </summary>
		public static TreeUpdateEventArgs All() {
			// All recalculates the structure before the column widths, since the widths depend on
			// the rows.
			return new TreeUpdateEventArgs(UpdateType.All, null, -1);
		} // end of All()
		#endregion

		#region Instance constructor
		/// <summary>
		/// Constructs a new set of event arguments. The event arguments
		/// are defined by the refresh type, the node affected and the column
		/// affected.
		/// </summary>
		/// <param name="type">Refresh type.</param>
		/// <param name="node">Refresh node.</param>
		/// <param name="col">Refresh column.</param>
		private TreeUpdateEventArgs(UpdateType type, Object node, int col) {
			// The constructor is private, so every instance comes from one of the factory methods
			// above.
			this.type = type;
			this.node = node;
			this.col = col;
		} // end of TreeUpdateEventArgs()
		#endregion

		#region Properties
		/// <summary>
		/// Gets the update type.
		/// </summary>
		internal UpdateType Type {
			get { return type; }
		} // end of Type

		/// <summary>
		/// Gets the node to be updated.
		/// </summary>
		internal Object UpdateNode {
			get { return node; }
		} // end of UpdateNode

		/// <summary>
		/// Gets the column to be updated.
		/// </summary>
		internal int UpdateColumn {
			get { return col; }
		} // end of UpdateColumn
		#endregion

		#region Local data
		private UpdateType type;
		private Object node;
		private int col;
		#endregion
	} // end of class TreeUpdateEventArgs
	#endregion
} // end of namespace
