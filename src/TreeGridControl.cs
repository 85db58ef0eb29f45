/*
 * Shows a tree from an ITreeStructureProvider as a multi-column Syncfusion grid, with one grid row
 * per loaded node. RecUpdateRowTags flattens the tree in pre-order and stores a RowTag in grid
 * column 0 of each row; the tag holds the node, depth, state, parent row and the row just past the
 * node's subtree. Expanding and collapsing only switch the hidden flag over those subtree ranges.
 * Cell values and colours are fetched from the model whenever the grid asks for them, and edits
 * pass through OnStartEditing and OnEditDone to the model. Public indexes are zero-based: model
 * row r and column c sit at grid row r+1 and column c+1.
 */
#define TRACE

using System;
using System.Collections;
using System.Globalization;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Syncfusion.ComponentModel;
using Syncfusion.Windows.Forms;

using Syncfusion.Windows.Forms.Grid;


namespace BelneVel.KrcTreeGridLib
{
	/// <summary>
	/// Tree grid control.
	/// </summary>
	public class TreeGridControl : System.Windows.Forms.UserControl
	{
		#region Member variables
		/// <summary>
		/// Text color for normal cell.
		/// </summary>
		protected Color		normalTextColor		= SystemColors.WindowText;
		/// <summary>
		/// Text color for normal cell.
		/// </summary>
		protected Color		normalBackColor		= SystemColors.Window;
		/// <summary>
		/// Text color for selected cell (when control has input focus).
		/// </summary>
		protected Color		selTextColor		= SystemColors.HighlightText;
		/// <summary>
		/// Text color for selected cell (when control has input focus).
		/// </summary>
		protected Color		selBackColor		= SystemColors.Highlight;
		/// <summary>
		/// Text color for selected cell (when control hasn't input focus).
		/// </summary>
		protected Color		selNoFocusTextColor	= SystemColors.ControlText;
		/// <summary>
		/// Text color for selected cell (when control hasn't input focus).
		/// </summary>
		protected Color		selNoFocusBackColor	= SystemColors.Control;
		/// <summary>
		/// Text color for cell being edited.
		/// </summary>
		protected Color		editTextColor		= SystemColors.WindowText;
		/// <summary>
		/// Text color for cell being edited.
		/// </summary>
		protected Color		editBackColor		= Color.Gold;


		/// <summary>
		/// Grid control for all table drawing operations.
		/// </summary>
		protected Syncfusion.Windows.Forms.Grid.GridControl    gridCtrl;


		/// <summary>
		/// Backing delegates for the four public events; the accessors below change them and the
		/// handlers invoke them after a null check.
		/// </summary>
		private TreeSelectionChangingEventHandler	onSelChanging;
		private TreeSelectionChangedEventHandler	onSelChanged;
		private TreeEditEventHandler				onEdit;
		private TreeNodeStateChangedEventHandler	onNodeStateChanged;

		/// <summary>
		/// Current tree provider; SetModel subscribes to its Update event and unsubscribes before
		/// replacing it.
		/// </summary>
		private ITreeStructureProvider	model				= null;
		/// <summary>
		/// When true, nodes below depth 0 start as CollapsedUnhandled and get rows only when
		/// expanded; when false, UpdateRowTags runs in RequestAll mode and loads every node at
		/// once.
		/// </summary>
		private bool					lateBinding			= true;
		/// <summary>
		/// Header text per model column, rebuilt by RawUpdateColumnInfo and read by OnQueryCellInfo
		/// for grid row 0.
		/// </summary>
		private	ArrayList				columnNames			= new ArrayList();
		/// <summary>
		/// Total width of fixed columns; LayoutDynamicColumns subtracts it from the visible width
		/// before sharing the rest.
		/// </summary>
		private int						sumFixColWidths		= 0;
		/// <summary>
		/// Sum of the weights of dynamic columns; zero means no dynamic layout is needed.
		/// </summary>
		private double					sumDynColWeights	= 0;
		private TreeStyle				treeStyle			= TreeStyle.Buttons | TreeStyle.DotLines;
		private int						treeIndentSize		= 17;
		/// <summary>
		/// When false, row 0 (the root) stays hidden, and selection and keyboard navigation step
		/// around it.
		/// </summary>
		private bool					rootVisible			= true;
		/// <summary>
		/// Row selected before the current cell last moved; OnCurrentCellMoving sets it and
		/// OnCurrentCellMoved compares against it to decide whether to raise
		/// TreeSelectionChangedEvent.
		/// </summary>
		private int						prevSelRow			= -1;
		/// <summary>
		/// Model column where Return starts editing; -1 means Return starts no edit.
		/// </summary>
		private int						editOnReturnColumn	= -1;
		/// <summary>
		/// Read by OnCellControlLostFocus, OnCurrentCellCloseDropDown and OnCurrentCellMoving to
		/// decide whether an edit is canceled.
		/// </summary>
		private bool					cancelOnFocusLost	= true;
		/// <summary>
		/// Not initialized, so it starts at the enum's first member, Exception.
		/// </summary>
		private ErrorHandlingMode		errorHandling;


		/// <summary>
		///  Informations about edited cell.
		/// </summary>
		private int editRow = -1;
		/// <summary>
		/// Both are -1 while no edit is active; IsEditing tests only editRow, and OnEditDone resets
		/// both.
		/// </summary>
		private int editCol = -1;
		#endregion


		#region Published events
		/// <summary>
		/// Event is fired when the selection can be changed.
		/// </summary>
		public event TreeSelectionChangingEventHandler TreeSelectionChangingEvent
		{
			// Marked Synchronized, so these accessors lock the control instance while combining
			// delegates; every event below follows the same pattern.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				onSelChanging += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				onSelChanging -= value;
			}
		}


		/// <summary>
		/// Event is fired when the selection has been changed.
		/// </summary>
		public event TreeSelectionChangedEventHandler TreeSelectionChangedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				onSelChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				onSelChanged -= value;
			}
		}

		
		/// <summary>
		/// Event is fired when a cell is edited.
		/// </summary>
		public event TreeEditEventHandler TreeEditEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				onEdit += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				onEdit -= value;
			}
		}

		/// <summary>
		/// Event is fired when the state of a node has been changed.
		/// </summary>
		public event TreeNodeStateChangedEventHandler TreeNodeStateChangedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				onNodeStateChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				onNodeStateChanged -= value;
			}
		}






		#endregion


        #region Publish methods and propreties
        /// <summary>
		/// Constructor.
		/// </summary>
		public TreeGridControl()
		{
			// Must run first because it creates gridCtrl, which every following line uses.
			this.InitializeComponent();

            // Hide the header.

			this.gridCtrl.Cols.HeaderCount = 0;
			this.gridCtrl.Rows.HeaderCount = 0;
			

			// Add cell models for text and structured cell (tree style).

			this.gridCtrl.CellModels.Add("TreeCell", new TreeCellModel(this.gridCtrl.Model));
			// Registers the cell types by name; RawUpdateColumnInfo assigns "TreeCell" to the
			// first column and SetCellValue assigns "PictureCell" to image cells.
			this.gridCtrl.CellModels.Add("PictureCell", new PictureCellModel(this.gridCtrl.Model));


			// Disable the grid scroll-adapt feature.

            this.gridCtrl.DisableScrollWindow = true;
		}


		/// <summary>
		/// Changes current model and updates cell content.
		/// </summary>
		public void SetModel(ITreeStructureProvider model)
		{
			// Detach from the old model first, so its Update notifications stop reaching
			// OnTreeUpdate.
			if (this.model != null)
			{
				this.model.Update -= new TreeUpdateEventHandler(OnTreeUpdate);
				this.model = null;
			}

			this.model = model;

			if (this.model != null)
				this.model.Update += new TreeUpdateEventHandler(OnTreeUpdate);	    

			// Rebuilds columns and rows from the new model; with a null model this leaves the grid
			// empty.
			UpdateAll();

			// Selects row 0, or row 1 when the root is hidden, so a fresh model always starts with
			// a visible selection.
			if (this.NumRows > 0)
				SelectRow (this.FirstVisibleRow, false);
		}


		/// <summary>
		/// Changes current model, updates cell content and sets late binding option.
		/// </summary>
		public void SetModel (ITreeStructureProvider model, bool useLateBinding)
		{
			// Clears the model before LateBinding is set, because the setter would otherwise run
			// UpdateTreeStructure on the old model; SetModel then finds no model to detach.
			if (this.model != null)
			{
				this.model.Update -= new TreeUpdateEventHandler(OnTreeUpdate);
				this.model = null;
			}

			this.LateBinding = useLateBinding;

            this.SetModel(model);
		}


		/// <summary>
		/// Gets or sets late binding option. (Late bining option can not be changed befor a model is set.)
		/// </summary>
		/// <value>
		///		<c>true</c> : Model will always be accessed, when a cell has to be painted.
		///   <c>false</c> : Model will be accessed only once (when the contents of the complete tree are loaded or updated);
		///									this is better, when working with memory-based tree structure providers, like the
		///									<see cref="LightweightTreeModel"/>-class.
		/// </value>
		public bool LateBinding
		{
			get
			{
				return lateBinding;
			}
			set
			{
				bool oldValue = lateBinding;
				lateBinding = value;

				// Only a switch from true to false with a model present rebuilds the rows, in
				// RequestAll mode, so every node gets a row; switching back to true changes
				// nothing until the next update.
				if (this.model != null && this.lateBinding == false)
				{
					if (oldValue == true)
						this.UpdateTreeStructure();
				}
			}
		}


		/// <summary>
		/// Gets or sets whether the edit process is canceled when the focus is lost.
		/// </summary>
		/// <value>
		///		<c>true</c> : The edit process will be stopped, when focus will be lost (usually, when another window will
		///									get input focus).
		///   <c>false</c> : The edit process won't be canceled, when focus will be lost.
		/// </value>
		public bool CancelOnFocusLost
		{
			get
			{
				return cancelOnFocusLost;
			}
			set
			{
				// Read while events arrive, so a change applies to the edit in progress.
				cancelOnFocusLost = value;
			}
		}
 
		#endregion




		/// <summary>
		/// Returns past or present model.
		/// </summary>
		public ITreeStructureProvider Model
		{
			get
			{
				return model;
			}
			set
			{
				// Same as SetModel(value): detaches the old model, rebuilds the rows and selects
				// the first visible row.
				SetModel (value);
			}
		}


		/// <summary>
		/// Returns number of columns.
		/// </summary>
		public int NumColumns
		{
			get
			{
                // Grid column count equals the model's column count; model column c sits at grid
                // column c+1.
                return gridCtrl.ColCount;
			}
		}


		/// <summary>
		/// Returns number of rows.
		/// </summary>
		public int NumRows
		{
			get
			{
                // Grid row count equals the number of loaded nodes, whether or not they are
                // hidden.
                return gridCtrl.RowCount;
			}
		}


		/// <summary>
		/// Returns index of first visible row (or -1, when there are no nodes).
		/// </summary>
		public int FirstVisibleRow
		{
			get
			{
				// With the root hidden, row 0 is invisible, so row 1 is the first one shown.
				if (this.NumRows <= 0)
					return -1;
				else
					return (rootVisible == true) ? 0 : 1;
			}
		}


		/// <summary>
		/// Returns or sets index of the selected row (or -1, when there is no selected row).
		/// </summary>
		public int SelectedRow
		{
			get
			{
				if (!gridCtrl.CurrentCell.HasCurrentCell)
					return -1;
				else
				{
					// Converts the grid row back to a model row; a current cell in the header row
					// gives -1, meaning no selection.
					int r = gridCtrl.CurrentCell.RowIndex - 1;
					return (r < -1 || r >= NumRows) ? -1	// This should never occur ...
                                                      : r;
				}
			}
			set
			{
				this.SelectRow (value, false);
			}
		}


		/// <summary>
		/// Returns or sets current selection (or null, when there is no selection).
		/// </summary>
		public object SelectedNode
		{
			get
			{
				int r = this.SelectedRow;

				if (r < 0)
					return null;

				// Looks the node up in the row's RowTag.
				return GetNodeOfRow (r);
			}
			set
			{
				SelectNode (value, false);
			}
		}


		/// <summary>
		/// Gets or sets how the TreeGridControl handels erros. Default: <see cref="ErrorHandlingMode.Exception"/>
		/// </summary>
		public ErrorHandlingMode ErrorHandling
		{
			get
			{
				// Each Check* helper and lookup failure passes through HandleError, which reads
				// this value.
				return errorHandling;
			}
			set
			{
				errorHandling = value;
			}
		}



	#region TreeStyle implementation
		/// <summary>
		/// Gets or sets width of a tree indentation.
		/// </summary>
		public int TreeIndentSize
		{
			get
			{
				return this.treeIndentSize;
			}
			set
			{
				// Stores the value without repainting.
				this.treeIndentSize = value;
			}
		}


		/// <summary>
		/// Gets or sets style of a tree cell.
		/// </summary>
		public TreeStyle TreeStyle
		{
			get
			{
				return this.treeStyle;
			}
			set
			{
				this.treeStyle = value;

				// Repaints grid column 1, the tree cell column, so the new style shows at once.
				if (this.NumColumns > 0)
					this.gridCtrl.RefreshRange (GridRangeInfo.Col (1));
			}
		}
	#endregion


		/// <summary>
		/// Returns <c>true</c>, when the tree in an editing state (that means: there is an activated editable cell).
		/// </summary>
		public bool IsEditing
		{
			get
			{
				// Set in OnStartEditing and cleared in OnEditDone.
				return editRow >= 0;
			}
		}


		/// <summary>
		/// Gets or sets visibility of root node.
		/// </summary>
		public bool RootVisible
		{
			get
			{
				return rootVisible;
			}
			set
			{
				// ShowRoot only acts when the value changes.
				ShowRoot (value);
			}
		}


		/// <summary>
		/// Gets or sets visibility of column headers.
		/// </summary>
		public bool ColumnHeaders
		{
			get
			{
				return this.gridCtrl.Properties.ColHeaders;
			}
			set
			{
                // Header row cells get their text from columnNames in OnQueryCellInfo.
                this.gridCtrl.Properties.ColHeaders = value;
			}
		}


		/// <summary>
		/// Column index to eventually start an editing operation when pressing the return key.
		/// </summary>
		public int EditOnReturnColumn
		{
			get
			{
				return editOnReturnColumn;
			}
			set
			{
				// Used by OnCurrentCellKeyDown when Return is pressed and no edit is active.
				editOnReturnColumn = value;
			}
		}


		/// <summary>
		/// Returns node state.
		/// </summary>
		public NodeState GetNodeState (int row)
		{
			// Leaf is the fallback result when the index is invalid or the tag is missing and
			// HandleError does not throw.
			NodeState ret = NodeState.Leaf;
			if (!CheckRowIndex ("GetNodeState", row))
				return ret;

			RowTag tag = GetRowTag (row, true);
			if (tag == null)
				return ret;

			return tag.State;
		}


		/// <summary>
		/// Returns node state.
		/// </summary>
		public NodeState GetNodeState (object node)
		{
			// An unknown node gives row -1, so CheckRowIndex reports the error and Leaf is
			// returned.
			return GetNodeState (GetRowOfNode (node));
		}


		/// <summary>
		/// Expands/collapses a node. (May be a valid node only, when <code><see cref="TreeGridControl.LateBinding"/>==true</code>.)
		/// </summary>
		public void ExpandRow (int row, bool expand)
		{
			if (!CheckRowIndex ("ExpandRow", row))
				return;
			
			// The tag holds the node's state and NextRow, the first row after its subtree.
			RowTag tag = GetRowTag(row, true);
			if (tag == null)
				return;

			if (tag.State == NodeState.Leaf)
				return;

			// Collapsing a CollapsedUnhandled node keeps that state, because its children never
			// got rows.
			NodeState newState = (expand == true) ? NodeState.Expanded
																 : (tag.State == NodeState.CollapsedUnhandled) ? NodeState.CollapsedUnhandled
																											 : NodeState.Collapsed;

			// Asking for the state the node already has changes nothing and raises no event.
			if (tag.State == newState)
				return;

			// Lazy expansion: the children of this node have no rows yet, so room is made for them
			// and they are loaded.
			if (expand == true && tag.State == NodeState.CollapsedUnhandled)
			{
				NodeState oldState =  tag.State;
				tag.State = NodeState.Expanded;
				FireTreeNodeChangedEvent(tag.Node, oldState, tag.State);
				
				gridCtrl.BeginUpdate (BeginUpdateOptions.InvalidateAndScroll
															| BeginUpdateOptions.SynchronizeScrollBars);

				// Only the direct children are inserted; RecUpdateRowTags gives them
				// CollapsedUnhandled or Leaf, so their own children do not need rows yet.
				int insertedRows = model.GetChildren (tag.Node).Count;
				int rc = gridCtrl.RowCount;

				// Shifts the tags of all later rows down by insertedRows, bottom first so that no
				// tag is overwritten; for example row 3 with 2 children and 6 rows moves rows 5
				// and 4 to 7 and 6, leaving rows 4 and 5 empty.
				for (int r = rc - 1; r > row; r--)
				{
					RowTag oldTag = GetRowTag (r, false);
					SetRowTag (r, null);
					SetRowTag (r + insertedRows, oldTag);
				}

				// Grid row row+2 is model row row+1, the first inserted row, so covered ranges
				// below it move down with their tags.
				gridCtrl.CoveredRanges.InsertRows (row + 2, insertedRows);
				// Incremental mode keeps the existing tags and creates tags only for the empty
				// rows, while recomputing NextRow and ParentRow of every node.
				UpdateRowTags (UpdateRowTagMode.Incremental);
				// Recomputes hidden flags for the whole grid from the node states after the shift.
				UpdateHiddenRows();
				gridCtrl.EndUpdate();
				// Puts the selection back on a visible row after the rows moved.
				EnsureVisibleSelection();
				return;
			}

			// Normal path: the children already have rows, so only hidden flags change.
			NodeState oldState2 = tag.State;
			tag.State = newState;
			FireTreeNodeChangedEvent(tag.Node, oldState2, tag.State);

			// If this row is itself hidden, storing the state is enough; the expand loop below
			// honours that state when an ancestor is opened.
			if (gridCtrl.Rows.Hidden[row + 1] == true)
				return;

			gridCtrl.BeginUpdate (BeginUpdateOptions.InvalidateAndScroll
														| BeginUpdateOptions.SynchronizeScrollBars);

			// Repaints this node's first-column cell so it shows the new state.
			gridCtrl.RefreshRange (GridRangeInfo.Cell (row + 1, 1));

			if (expand == false)
			{
				// Grid rows row+2 to NextRow are model rows row+1 to NextRow-1, the whole subtree;
				// for row 2 with NextRow 6 this hides rows 3, 4 and 5.
				gridCtrl.Rows.Hidden.SetRange (row + 2, tag.NextRow, true);
				EnsureVisibleSelection();
			}
			else
			{
                // Walks the descendants and shows each one, but jumps over the subtree of any
                // collapsed child, so nested collapsed nodes stay closed.
                int r = row + 1;
                while (r < tag.NextRow)
				{
					gridCtrl.Rows.Hidden[r + 1] = false;
					RowTag ctag = GetRowTag (r, true);
					if (ctag != null && (ctag.State == NodeState.Collapsed || ctag.State == NodeState.CollapsedUnhandled))
					{
						// A CollapsedUnhandled child has NextRow equal to r+1, so the jump is the
						// same as stepping one row.
						r = ctag.NextRow;
						continue;
					}
					r++;
				}
			}
			gridCtrl.EndUpdate();
		}


		/// <summary>
		/// Expands/collapses a node. (May be a valid node only, when <code><see cref="TreeGridControl.LateBinding"/>==true</code>.)
		/// </summary>
		public void ExpandNode (object node, bool expand)
		{
			// Linear search by reference; nodes not yet loaded into rows are not found.
			int r = this.GetRowOfNode (node);
			if (r < 0)
			{
				HandleError("ExpandNode", "Node not found");
				return;
			}

			ExpandRow (r, expand);
		}


		/// <summary>
		/// Expand or collapses all nodes.
		/// </summary>
		public void ExpandAll (bool expand)
		{
            // Saving the states of the nodes.
			Hashtable oldNodeStates = new Hashtable();
			// States are keyed by node object, because row indexes change when ExpandAll loads
			// more nodes; Hashtable.Add throws if one node object sits in two rows.
			for (int r = 0; r < NumRows; r++)
			{
				RowTag tag = GetRowTag(r, false);
				if (tag != null && tag.Node != null)
					oldNodeStates.Add(tag.Node, tag.State);
			}


			gridCtrl.BeginUpdate (BeginUpdateOptions.InvalidateAndScroll
														| BeginUpdateOptions.SynchronizeScrollBars);

			if (expand == true)
			{
				// Rebuilds every tag with each parent Expanded, which loads the entire tree into
				// rows.
				UpdateRowTags (UpdateRowTagMode.ExpandAll);

				if (rootVisible == true)
					gridCtrl.Rows.Hidden.SetRange (1, NumRows + 1, false);
				else
				{
					// A hidden root stays hidden; only its descendants are shown.
					gridCtrl.Rows.Hidden[1] = true;
					if (NumRows + 1 >= 2)
						gridCtrl.Rows.Hidden.SetRange (2, NumRows + 1, false);
				}
			}
			else
			{
				// Collapses expanded nodes in place and hides their subtrees; CollapsedUnhandled
				// nodes keep their state.
				for (int r = 0; r < NumRows; r++)
				{
					RowTag tag = GetRowTag (r, true);
					if (tag != null)
					{
						if (tag.State == NodeState.Expanded)
						{
							// A hidden root stays expanded, because collapsing it would hide every
							// row.
							if (rootVisible == true || tag.Depth > 0)
							{
								tag.State = NodeState.Collapsed;
								gridCtrl.Rows.Hidden.SetRange (r + 2, tag.NextRow, true);
							}
						}
					}
				}
			}

			// A selection inside a newly hidden subtree moves up to its nearest visible ancestor.
			EnsureVisibleSelection();

			// Updating tree by firing TreeNodeChanged events.
			for (int r = 0; r < NumRows; r++)
			{
				RowTag tag = GetRowTag(r, false);
				if (tag != null && tag.Node != null)
				{
					if (oldNodeStates.ContainsKey(tag.Node))
						FireTreeNodeChangedEvent (tag.Node, (NodeState)oldNodeStates[tag.Node], tag.State);
				}
			}

			gridCtrl.Refresh();
			gridCtrl.EndUpdate();
		}


		/// <summary>
		/// Returns <c>true</c>, when a row is visible.
		/// </summary>
		public bool IsVisibleRow (int row)
		{
			if (!CheckRowIndex ("IsVisible", row))
				return false;
			
			// The model row maps to grid row row+1 in the hidden-flags collection.
			return gridCtrl.Rows.Hidden[row + 1] == false;
		}


		/// <summary>
		/// Returns <c>true</c>, when a node is visible.
		/// </summary>
		public bool IsVisibleNode (object node)
		{
			int r = GetRowOfNode (node);
			if (r < 0)
				return false;

			return IsVisibleRow (r);
		}


		/// <summary>
		/// Updates the whole contents of TreeGridControl.
		/// </summary>
		public void UpdateAll()
		{
			// Setting both counts to zero discards all tags and covered ranges before the rebuild.
			gridCtrl.BeginUpdate (BeginUpdateOptions.Invalidate);

			gridCtrl.RowCount = 0;
			gridCtrl.ColCount = 0;

			if (model != null)
			{
				// Column count must be set before RawUpdateColumnInfo, which loops over
				// NumColumns.
				gridCtrl.ColCount = model.GetNumColumns();

				RawUpdateColumnInfo();

				// On an empty grid Incremental builds from scratch: the root becomes Expanded and
				// deeper parents CollapsedUnhandled. RequestAll turns those into Collapsed, so
				// every node gets a row.
				UpdateRowTags (lateBinding == true ? UpdateRowTagMode.Incremental : UpdateRowTagMode.RequestAll);

				UpdateHiddenRows();
			}

			gridCtrl.EndUpdate();
		}


		/// <summary>
		/// Updates column info.
		/// </summary>
		public void UpdateColumnInfo()
		{
			gridCtrl.BeginUpdate (BeginUpdateOptions.Invalidate);

			RawUpdateColumnInfo();

			gridCtrl.EndUpdate();
		}


		/// <summary>
		/// Updates tree structure informations without updating the content.
		/// </summary>
		public void UpdateTreeStructure()
		{
			gridCtrl.BeginUpdate (BeginUpdateOptions.Invalidate);

			// Both are read before the rebuild, because row indexes can shift.
			int row = this.SelectedRow;
			object node = SelectedNode;

			// Recover and RequestAll map the old states by node, so expanded and collapsed parts
			// of the tree keep their state after the rebuild.
			UpdateRowTags (lateBinding == true ? UpdateRowTagMode.Recover : UpdateRowTagMode.RequestAll);
			UpdateHiddenRows();

			if (node != null)
			{
				int r = GetRowOfNode (node);
				// Follows the node to its new row; if it is gone, the old row index is reused, and
				// DoSelectRow clamps it into range.
				SelectRow (r >= 0 ? r : row, false);
			}

			gridCtrl.Refresh();
			gridCtrl.EndUpdate();
		}


		/// <summary>
		/// Updates cell content of a specified row.
		/// </summary>
		public void UpdateRow (int row)
		{
			if (!CheckRowIndex ("UpdateRow", row))
				return;

			// MergeAllSpannedCells widens the refresh to covered ranges that reach into this row.
			gridCtrl.RefreshRange (GridRangeInfo.Row (row + 1), GridRangeOptions.MergeAllSpannedCells);
		}


		/// <summary>
		/// Updates cell content of the selected row.
		/// </summary>
		public void UpdateSelectedRow()
		{
			int row = SelectedRow;

			if (row >= 0)
				gridCtrl.RefreshRange (GridRangeInfo.Row (row + 1), GridRangeOptions.MergeAllSpannedCells);
		}


		/// <summary>
		/// Updates cell content of a specified node.
		/// </summary>
		public void UpdateNode (object node)
		{
			int r = GetRowOfNode (node);
			if (r < 0)
			{
				HandleError ("UpdateNode", "Node not found");
				return;
			}

			UpdateRow (r);
		}



		/// <summary>
		/// Updates cell content of a specified cell.
		/// </summary>
		public void UpdateCell(int row, int col)
		{
			if (!CheckRowAndColumnIndex ("UpdateCell", row, col))
				return;

			gridCtrl.RefreshRange (GridRangeInfo.Cell(row + 1, col + 1));
		}


		/// <summary>
		/// Updates cell content of a specified cell.
		/// </summary>
		public void UpdateCell (object node, int col)
		{
			int r = GetRowOfNode (node);
			if (r < 0)
			{
				HandleError ("UpdateCell", "Node not found");
				return;
			}

			UpdateCell (r, col);
		}




        /// <summary>
        /// Updates cell contents for only the visible cells.
        /// </summary>
        public void UpdateVisibleCells()
        {
            gridCtrl.Refresh();
        }


		/// <summary>
		/// Starts an editing operation at a specified cell.
		/// </summary>
		public bool BeginEdit (int row, int col, bool setFocus)
		{
			if (!CheckRowAndColumnIndex ("BeginEdit", row, col))
				return false;

			// Rows inside a collapsed subtree cannot be edited.
			if (gridCtrl.Rows.Hidden[row + 1] == true)
				return false;
			
			GridCurrentCell gcc = gridCtrl.CurrentCell;
			// The current cell moves only when it is elsewhere, which raises the moving and moved
			// events and can change the selection.
			if (gcc.RowIndex != row + 1 || gcc.ColIndex != col + 1)
				gcc.MoveTo (row + 1, col + 1);

			if (setFocus)
				gridCtrl.Focus();

			bool startDropDown = false;

			RowTag tag = GetRowTag (row, false);
			if (tag != null)
			{
				CellFlags flags = model.GetCellFlags (tag.Node, col);
				if ((flags & CellFlags.Editable) != 0)
				{
					// The cell type is taken by masking with CellFlags.TypeCovered, as in
					// OnStartEditing.
					switch (flags & CellFlags.TypeCovered)
					{
						case CellFlags.TypeList:
							// Opens the list if it is closed; the method then returns true without
							// calling gcc.BeginEdit.
							GridDropDownEditPartControl dropDownControl = gcc.Renderer.Control as GridDropDownEditPartControl;
							if (dropDownControl != null && !dropDownControl.DroppedDown)
							{
								gcc.ShowDropDown();
								startDropDown = true;
							}
							break;
					
						case CellFlags.TypeText:
							// Selects the whole existing text in the cell's text box.
							TextBoxBase tb = gridCtrl.CurrentCell.Renderer.Control as TextBoxBase;
							if (tb != null)
								tb.SelectAll();
							break;
					}
				}
			}

			if (startDropDown)
				return true;

			// OnStartEditing, wired to CurrentCellStartEditing, can still cancel the edit here.
			return gcc.BeginEdit (true);
		}


		/// <summary>
		/// Starts an editing operation at a specified cell in the selected row (only when </code><see cref="TreeGridControl.LateBinding"/>==true</code>).
		/// </summary>
		public bool BeginEdit (int col, bool setFocus)
		{
			// Without a selected row there is nothing to edit, so false is returned.
			int row = this.SelectedRow;
			if (row < 0)
				return false;

			return this.BeginEdit (row, col, setFocus);
		}


		/// <summary>
		/// Starts an editing operation at a specified cell of a specified node (only when </code><see cref="TreeGridControl.LateBinding"/>==true</code>).
		/// </summary>
		public bool BeginEdit (object node, int col, bool setFocus)
		{
			// Unknown nodes return false here without calling HandleError.
			int row = this.GetRowOfNode (node);
			if (row < 0)
				return false;

			return this.BeginEdit (row, col, setFocus);
		}


		/// <summary>
		/// Terminates an editing operation.
		/// </summary>
		/// <param name="confirm">Save current cell content changes.</param>
		public void EndEdit (bool confirm)
		{
			if (!IsEditing)
				return;

			// The grid ends or cancels first, so its edit control settles before the model is
			// told.
			if (confirm)
				gridCtrl.CurrentCell.EndEdit();
			else
				gridCtrl.CurrentCell.CancelEdit();

			// A grid callback such as the drop-down close handler may already have finished the
			// edit through OnEditDone, so it is called only if editing is still marked.
			if (IsEditing)
				OnEditDone (confirm);
		}


		/// <summary>
		/// Shows or hides a specified column.
		/// </summary>
		public void ShowColumn (int col, bool show)
		{
			if (!CheckColumnIndex ("ShowColumn", col))
				return;

			// Hides the grid column at col+1; the model still lists the column.
			gridCtrl.Cols.Hidden[col + 1] = show == false;
		}


		/// <summary>
		/// Returns <c>true</c>, when a specified column is visible.
		/// </summary>
		public bool IsColumnShown(int col)
		{
			if (!CheckColumnIndex ("IsColumnShown", col))
				return false;
			
			return gridCtrl.Cols.Hidden[col + 1] == false;
		}


		/// <summary>
		/// Returns index of a row, which belongs to a specified node (-1, when not found).
		/// </summary>
		public int GetRowOfNode (object node)
		{
			// Linear scan with reference equality, so a node must be the same object the model
			// returned; the cost grows with the number of loaded rows.
			for (int r = 0; r < NumRows;r ++)
			{
				RowTag tag = GetRowTag (r, true);
				if (tag != null)
				{
					if (tag.Node == node)
						return r;
				}
			}
			return -1;
		}


		/// <summary>
		/// Returns node of a specified row (<c>null</c>, when there isn't any node).
		/// </summary>
		public object GetNodeOfRow (int row)
		{
			if (!CheckRowIndex ("GetNodeOfRow", row))
				return null;
			
			RowTag tag = GetRowTag (row, true);
			// With mustHave, a missing tag has already gone through HandleError.
			return (tag != null) ? tag.Node : null;
		}


		/// <summary>
		/// Selects the node of in a specified row. No selection, when index is invalid.
		/// (May be a valid node only, when <code><see cref="TreeGridControl.LateBinding"/>==true</code>.)
		/// </summary>
		public void SelectRow (int row, bool makeVisible)
		{
			// A negative row moves the current cell to grid cell (0,0), which SelectedRow reports
			// as -1.
			if (row < 0)
				gridCtrl.CurrentCell.MoveTo (0, 0, (GridSetCurrentCellOptions)128);
			else
				DoSelectRow (row, makeVisible);
		}


		/// <summary>
		/// Selects a node. No selection, when node is not existing. No selection, when <c>null</c>.
		/// (May be a valid node only, when <code><see cref="TreeGridControl.LateBinding"/>==true</code>.)
		/// </summary>
		public void SelectNode (object node, bool makeVisible)
		{
			// Null clears the selection without reporting an error.
			if (node == null)
			{
				SelectRow (-1, false);
				return;
			}

			int r = this.GetRowOfNode (node);
			if (r < 0)
			{
				HandleError ("SelectNode", "Node not found");
				return;
			}

			this.DoSelectRow (r, makeVisible);
		}
 
		/// <summary>
		/// Returns <c>true</c>, when an node is visible.
		/// </summary>
		public bool IsVisible (int row)
		{
			// Like IsVisibleRow, but an out-of-range row returns false without passing through
			// HandleError.
			return row < 0 || row >= this.NumRows ? false : gridCtrl.Rows.Hidden[row + 1] == false;
		}


		/// <summary>
		/// Returns <c>true</c>, when an node is visible.
		/// </summary>
		public bool IsVisible (object node)
		{
			return IsVisible (GetRowOfNode (node));
		}


		/// <summary>
		/// Ensures that a row is visible by expanding and scolling.
		/// </summary>
		public void MakeVisible (int row)
		{
			// DoMakeVisible expands collapsed ancestors but does not scroll.
			if (CheckRowIndex ("MakeVisible", row))
				DoMakeVisible (row);
		}


		/// <summary>
		/// Ensures that a node is visible by expanding and scolling.
		/// </summary>
		public void MakeVisible(object node)
		{
			int row = this.GetRowOfNode (node);
			if (row < 0)
			{
				HandleError ("MakeVisible", "Node not found.");
				return;
			}

			this.DoMakeVisible (row);
		}


		/// <summary>
		/// Gets content of a specified row and column.
		/// </summary>
		public object GetCellValue (int row, int col)
		{
			if (!CheckRowAndColumnIndex ("GetCellValue", row, col))
				return null;

			// The model is not null-checked here; the row check passes only when rows exist, and
			// rows exist only after a model was loaded.
			RowTag tag = GetRowTag (row, true);

			return model.GetCellValue (tag.Node, col);
		}


		/// <summary>
		/// Gets content of a specified node and column.
		/// </summary>
		public object GetCellValue(object node, int col)
		{
			// The node overload skips the row lookup, so it also works for nodes that have no row.
			if (model == null)
			{
				HandleError ("GetCellValue", "No model set");
				return null;
			}

			if (!CheckColumnIndex ("GetCellValue", col))
				return null;

			return model.GetCellValue (node, col);
		}


		/// <summary>
		/// Gets or sets flags of a specified cell.
		/// </summary>
		public CellFlags GetCellFlags (int row, int col)
		{
			if (!CheckRowAndColumnIndex ("GetCellFlags", row, col))
				return CellFlags.None;

			// Flags come straight from the model, so they reflect its current state rather than
			// values stored in the grid.
			RowTag tag = GetRowTag (row, true);

			return model.GetCellFlags (tag.Node, col);
		}


		/// <summary>
		/// Gets or sets flags of a specified node and column.
		/// </summary>
		public CellFlags GetCellFlags(object node, int col)
		{
			if (model == null)
			{
				HandleError ("GetCellFlags", "No model set");
				return CellFlags.None;
			}

			if (!CheckColumnIndex ("GetCellFlags", col))
				return CellFlags.None;

			return model.GetCellFlags (node, col);
		}



		#region Visual studio created code
		/// <summary>
		/// Initializes component.
		/// </summary>
		private void InitializeComponent()
		{
			// gridCtrl

			this.gridCtrl = new Syncfusion.Windows.Forms.Grid.GridControl();
			((System.ComponentModel.ISupportInitialize)(this.gridCtrl)).BeginInit();
			this.SuspendLayout();

			this.gridCtrl.AllowSelection = (Syncfusion.Windows.Forms.Grid.GridSelectionFlags.Row | Syncfusion.Windows.Forms.Grid.GridSelectionFlags.AlphaBlend);
			this.gridCtrl.AlphaBlendSelectionColor = Color.FromArgb (0, 107, 203, 250);
			this.gridCtrl.ColCount = 2;
			this.gridCtrl.ControllerOptions = Syncfusion.Windows.Forms.Grid.GridControllerOptions.ClickCells;
			this.gridCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridCtrl.DragSelectedCellsMouseButtonsMask = System.Windows.Forms.MouseButtons.None;
			this.gridCtrl.EnterKeyBehavior = Syncfusion.Windows.Forms.Grid.GridDirectionType.None;
			this.gridCtrl.HScrollBehavior = Syncfusion.Windows.Forms.Grid.GridScrollbarMode.Automatic;
			this.gridCtrl.ListBoxSelectionMode = System.Windows.Forms.SelectionMode.One;
			this.gridCtrl.Name = "gridCtrl";
			this.gridCtrl.NumberedColHeaders = false;
			this.gridCtrl.NumberedRowHeaders = false;
			this.gridCtrl.Properties.RowHeaders = false;
			this.gridCtrl.RowCount = 2;
			this.gridCtrl.SelectCellsMouseButtonsMask = System.Windows.Forms.MouseButtons.Left;
			this.gridCtrl.ShowCurrentCellBorderBehavior = Syncfusion.Windows.Forms.Grid.GridShowCurrentCellBorder.HideAlways;
			this.gridCtrl.Size = new System.Drawing.Size(456, 312);
			this.gridCtrl.SmartSizeBox = false;
			this.gridCtrl.TabIndex = 0;
			this.gridCtrl.Text = "gridCtrl";
			this.gridCtrl.VScrollBehavior = Syncfusion.Windows.Forms.Grid.GridScrollbarMode.Enabled;

			this.gridCtrl.CurrentCellShowedDropDown += new System.EventHandler(this.OnCurrentCellShowedDropDown);
            this.gridCtrl.GotFocus += new System.EventHandler(this.OnGotFocus);
            this.gridCtrl.PrepareViewStyleInfo += new Syncfusion.Windows.Forms.Grid.GridPrepareViewStyleInfoEventHandler(this.OnPrepareViewStyle);
			this.gridCtrl.DrawCell += new Syncfusion.Windows.Forms.Grid.GridDrawCellEventHandler(this.OnDrawCell);
			this.gridCtrl.LostFocus += new System.EventHandler(this.OnFocusLost);
            this.gridCtrl.CurrentCellKeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnCurrentCellKeyPress);
            this.gridCtrl.CurrentCellControlLostFocus += new System.Windows.Forms.ControlEventHandler(this.OnCellControlLostFocus);
            this.gridCtrl.CurrentCellKeyDown += new System.Windows.Forms.KeyEventHandler(this.OnCurrentCellKeyDown);
            this.gridCtrl.CurrentCellStartEditing += new System.ComponentModel.CancelEventHandler(this.OnStartEditing);
            this.gridCtrl.QueryCellInfo += new Syncfusion.Windows.Forms.Grid.GridQueryCellInfoEventHandler(this.OnQueryCellInfo);
            this.gridCtrl.CurrentCellDeactivated += new Syncfusion.Windows.Forms.Grid.GridCurrentCellDeactivatedEventHandler(this.OnCurrentCellDeactivated);
            this.gridCtrl.CurrentCellShowingDropDown += new Syncfusion.Windows.Forms.Grid.GridCurrentCellShowingDropDownEventHandler(this.OnCurrentCellShowingDropDown);
            this.gridCtrl.CurrentCellActivated += new System.EventHandler(this.OnCurrentCellActivated);
            this.gridCtrl.Layout += new System.Windows.Forms.LayoutEventHandler(this.OnLayout);
            this.gridCtrl.CurrentCellMoving += new Syncfusion.Windows.Forms.Grid.GridCurrentCellMovingEventHandler(this.OnCurrentCellMoving);
            this.gridCtrl.CurrentCellMoved += new Syncfusion.Windows.Forms.Grid.GridCurrentCellMovedEventHandler(this.OnCurrentCellMoved);
			this.gridCtrl.CurrentCellCloseDropDown += new Syncfusion.Windows.Forms.PopupClosedEventHandler(this.OnCurrentCellCloseDropDown);

            // TreeGridControl

			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.gridCtrl});
			this.Name = "TreeGridControl";
			this.Size = new System.Drawing.Size(456, 312);
			((System.ComponentModel.ISupportInitialize)(this.gridCtrl)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion




	#region Private methods

        /// <summary>
        /// Rebuilds the header texts, alignment and widths for all columns, then lays out dynamic
        /// columns if any exist.
        /// </summary>
        private void RawUpdateColumnInfo() {
            this.columnNames.Clear();
            this.sumFixColWidths = 0;
            this.sumDynColWeights = 0;
            
            for (Int32 col = 0; col < this.NumColumns; col += 1) {
                ColumnInfo info = this.model.GetColumnInfo(col);
                this.columnNames.Add(info.HeaderText);
                this.gridCtrl.ColStyles[(col + 1)].HorizontalAlignment = TextAlignment2GridAlignment(info.ColumnAlign);
                // Dynamic columns add only their weight here; their widths are set in
                // LayoutDynamicColumns.
                if (info is ColumnInfo.Dynamic) {
                    this.sumDynColWeights += ((ColumnInfo.Dynamic)info).Weight;
                }
                else {
                    // Any ColumnInfo that is not Dynamic is cast to Fixed and gets its width at
                    // once.
                    Int32 width = ((ColumnInfo.Fixed)info).ColumnWidth;
                    this.gridCtrl.ColWidths[(col + 1)] = width;
                    this.sumFixColWidths += width;
                }
            }
            if (this.NumColumns > 0) {
                // Grid column 1, model column 0, uses the tree cell that draws the structure.
                this.gridCtrl.ColStyles[1].CellType = "TreeCell";
            }
            if (this.sumDynColWeights > 0) {
                this.LayoutDynamicColumns();
            }
            return;
        }

        private void UpdateRowTags(TreeGridControl.UpdateRowTagMode mode) {
            // A null root leaves the control with no rows.
            Object root = this.model.GetRoot();
            if (root == null) {
                this.gridCtrl.RowCount = 0;
                return;
            }
            Hashtable oldnodestates = null;
            // Old states are kept only for nodes with children, keyed by node object; a node seen
            // twice keeps its later state.
            if (mode == UpdateRowTagMode.Recover || mode == UpdateRowTagMode.RequestAll) {
                oldnodestates = new Hashtable();
                for (Int32 row = 0; row < this.NumRows; row += 1) {
                    RowTag tag = this.GetRowTag(row, false);
                    if (tag != null && tag.State != NodeState.Leaf) {
                        oldnodestates[tag.Node] = tag.State;
                    }
                }
            }
            // Every mode except Incremental rebuilds all tags, and RecUpdateRowTags re-adds
            // covered ranges for each new tag, so the old ones must go.
            if (mode != UpdateRowTagMode.Incremental) {
                this.gridCtrl.CoveredRanges.Clear();
            }
            // The recursion returns the row after the last node, which is the total row count.
            this.gridCtrl.RowCount = this.RecUpdateRowTags(0, root, 0, mode, oldnodestates);
        }

        /// <summary>
        /// Places node at row, recurses into its children when they are loaded, and returns the
        /// first row after the node's subtree.
        /// </summary>
        private Int32 RecUpdateRowTags(Int32 row, Object node, Int32 depth, TreeGridControl.UpdateRowTagMode mode, IDictionary mapNodeStates) {
            Int32 crow = row;
            // Incremental mode reuses an existing tag, keeping its state; other modes always
            // create a fresh one.
            RowTag tag = (mode == UpdateRowTagMode.Incremental ? this.GetRowTag(crow, false) : null);
            if (tag == null) {
                NodeState usestate = NodeState.Leaf;
                if (this.model.HasChildren(node)) {
                    // Default state: the root is Expanded, and deeper nodes with children start
                    // CollapsedUnhandled without child rows.
                    usestate = ((depth < 1) ? NodeState.Expanded : NodeState.CollapsedUnhandled);
                    switch (mode) {
                        case UpdateRowTagMode.ExpandAll:
                            usestate = NodeState.Expanded;
                            break;
        
                        case UpdateRowTagMode.Recover:
                        case UpdateRowTagMode.RequestAll:
                            Object oldnodestate = mapNodeStates[node];
                            if (oldnodestate != null) {
                                usestate = (NodeState)oldnodestate;
                            }
                            // RequestAll turns CollapsedUnhandled into Collapsed, so the recursion
                            // below loads the children as hidden rows.
                            if (usestate == NodeState.CollapsedUnhandled && mode == UpdateRowTagMode.RequestAll) {
                                usestate = NodeState.Collapsed;
                            }
                            break;
                    }
                }
                tag = new RowTag(node, depth, usestate);
                // The root has no siblings, so it is always the last one at its level.
                if (depth == 0) {
                    tag.IsLast = true;
                }
                this.SetRowTag(crow, tag);
                // Joins each run of TypeCovered columns with the column before it; with 4 columns
                // and columns 2 and 3 covered, lasttext becomes 1 and col 4 ends the run, covering
                // grid columns 2 to 4, which are model columns 1 to 3.
                Int32 lasttext = -1;
                Boolean covered = false;
                for (Int32 col = 1; col < this.NumColumns + 1; col++) {
                    // The loop runs one step past the last column (col equal to NumColumns), so a
                    // run that reaches the last column is still closed and added.
                    if (col < this.NumColumns && (this.model.GetCellFlags(node, col) & CellFlags.TypeCovered) == CellFlags.TypeCovered) {
                        if (lasttext < 0) {
                            lasttext = (col - 1);
                            covered = true;
                        }
                    }
                    else if (covered) {
                        this.gridCtrl.CoveredRanges.Add(GridRangeInfo.Cells((crow + 1), (lasttext + 1), (crow + 1), col));
                        covered = false;
                        lasttext = -1;
                    }
                }
            }
            // The row counter steps past the node's own row before the children are placed.
            row++;
            // Collapsed nodes load their children as hidden rows; CollapsedUnhandled and Leaf
            // nodes add no child rows.
            if (tag.State == NodeState.Expanded || tag.State == NodeState.Collapsed) {
                IList children = this.model.GetChildren(node);
                if (children != null && children.Count > 0) {
                    RowTag lastchildtag = null;
                    for (Int32 index = 0; index < children.Count; index += 1) {
                        Object child = children[index];
                        Int32 childrow = row;
                        // Each child starts at the current row and returns the row after its own
                        // subtree, where the next sibling begins.
                        row = this.RecUpdateRowTags(childrow, child, (depth + 1), mode, mapNodeStates);
                        RowTag childtag = this.GetRowTag(childrow, true);
                        // ParentRow is reassigned on every pass, including reused tags, because
                        // rows may have shifted.
                        childtag.ParentRow = crow;
                        lastchildtag = childtag;
                    }
                    lastchildtag.IsLast = true;
                }
            }
            // NextRow is one past the subtree; a root at row 0 with two leaf children at rows 1
            // and 2 gets NextRow 3.
            tag.NextRow = row;
            return row;
        }

        /// <summary>
        /// Tags live in grid column 0 of grid row row+1; with mustHave a missing tag goes to
        /// HandleError and, unless that throws, null is returned.
        /// </summary>
        internal RowTag GetRowTag(Int32 row, Boolean mustHave) {
            RowTag tag = (RowTag)this.gridCtrl[(row + 1), 0].Tag;
            if (tag == null && mustHave) {
                this.HandleError("GetRowTag", "Row tag ist not existing (internal error)");
            }
            return tag;
        }

        private void SetRowTag(Int32 row, RowTag tag) {
            // Grid rows run from 1 to RowCount, so model row row needs RowCount of at least row+1.
            if (row >= this.gridCtrl.RowCount) {
                this.gridCtrl.RowCount = (row + 1);
            }
            this.gridCtrl[(row + 1), 0].Tag = tag;
            return;
        }

        private void UpdateHiddenRows() {
            // Clears all hidden flags first, then hides again from the states.
            this.gridCtrl.Rows.Hidden.ResetRange(0, this.NumRows);
            for (Int32 row = 0; row < this.NumRows; ) {
                if (row == 0 && !this.rootVisible) {
                    this.gridCtrl.Rows.Hidden[1] = true;
                }
                RowTag tag = this.GetRowTag(row, true);
                // Only Collapsed nodes hide rows, because CollapsedUnhandled nodes have no child
                // rows; the scan jumps to NextRow and does not look inside hidden subtrees.
                if (tag != null && tag.State == NodeState.Collapsed) {
                    this.gridCtrl.Rows.Hidden.SetRange((row + 2), tag.NextRow, true);
                    row = tag.NextRow;
                    continue;
                }
                row++;
            }
            return;
        }

        /// <summary>
        /// Fills the grid style of one cell from the model each time the grid asks for it through
        /// OnQueryCellInfo.
        /// </summary>
        private void SetCellValue(Int32 row, Int32 col, GridStyleInfo style) {
            RowTag tag = this.GetRowTag(row, true);
            if (tag == null) {
                return;
            }
            CellFlags flags = this.model.GetCellFlags(tag.Node, col);
            CellFlags type = flags & (CellFlags)0xFF;
            Object value = this.model.GetCellValue(tag.Node, col);
            // A null value shows as empty static text whatever the cell type.
            if (value == null) {
                style.CellType = "Static";
                style.CellValue = String.Empty;
                return;
            }
            Boolean typeerr = false;
            switch (type) {
                case CellFlags.TypeText:
                    // Column 0 keeps the TreeCell type set in RawUpdateColumnInfo; only its text
                    // is filled.
                    if (col > 0) {
                        style.CellType = ((flags & CellFlags.Editable) != 0 ? "OriginalTextBox" : "Static");
                    }
                    style.CellValue = value.ToString();
                    break;

                case CellFlags.TypeList:
                    // List cells need a ListCellData; its items feed the combo box, and
                    // ExclusiveChoiceList limits the entry to those items.
                    if (value is ListCellData) {
                        ListCellData listcelldata = (ListCellData)value;
                        style.CellType = "ComboBox";
                        style.DataSource = listcelldata.Items;
                        Object selitem = listcelldata.SelectedItem;
                        style.Text = (selitem != null ? selitem.ToString() : String.Empty);
                        style.ExclusiveChoiceList = true;
                    }
                    else {
                        typeerr = true;
                    }
                    break;

                case CellFlags.TypePicture:
                    if (value is Image) {
                        style.CellType = "PictureCell";
                        style.CellValue = value;
                        
                    }
                    else {
                        typeerr = true;
                    }
                    break;

                case CellFlags.TypeControl:
                    if (value is Control) {
                        style.CellType = "Control";
                        style.Control = (Control)value;
                    }
                    else {
                        typeerr = true;
                    }
                    break;

                // Covered cells get no value; the covered range shows the cell to their left.
                case CellFlags.TypeCovered:
                    break;
            }
            // A value whose runtime type does not fit the flag leaves the style untouched and goes
            // to HandleError.
            if (typeerr) {
                this.HandleError("SetCellValue", "Unexpected value type.");
            }
            return;
        }

        /// <summary>
        /// Reapplies the current selection, so a selection hidden by a collapse or by hiding the
        /// root moves to a visible row; with no selection it does nothing.
        /// </summary>
        private void EnsureVisibleSelection() {
            this.DoSelectRow(this.SelectedRow, false);
            return;
        }

        /// <summary>
        /// Clamps row to the last row, steps from a hidden root to row 1, and either expands
        /// ancestors or climbs to the nearest visible ancestor.
        /// </summary>
        private void DoSelectRow(Int32 row, Boolean makeVisible) {
            if (row < 0) {
                return;
            }
            if (row >= this.NumRows) {
                row = this.NumRows - 1;
            }
            if (row == 0 && !this.rootVisible) {
                row++;
            }
            if (makeVisible) {
                this.DoMakeVisible(row);
            }
            else {
                // Example: selected row 7 is hidden, its parent row 5 is hidden too, and row 2
                // above it is visible, so row 2 is selected.
                while (this.gridCtrl.Rows.Hidden[row + 1]) {
                    RowTag tag = this.GetRowTag(row, true);
                    if (tag == null || tag.ParentRow < 0) {
                        return;
                    }
                    row = tag.ParentRow;
                }
            }
            // Keeps the current column, at least grid column 1, so only the row changes.
            Int32 col = Math.Max(this.gridCtrl.CurrentCell.ColIndex, 1);
            this.gridCtrl.CurrentCell.MoveTo((row + 1), col, GridSetCurrentCellOptions.ScrollInView);
            // Repaints the whole row so the selection colours from OnPrepareViewStyle cover every
            // cell.
            this.gridCtrl.RefreshRange(GridRangeInfo.Row((row + 1)));
            return;
        }

        private void ShowRoot(Boolean show) {
            if (show != this.rootVisible) {
                this.rootVisible = show;
                if (this.NumRows > 0) {
                    this.gridCtrl.Rows.Hidden[1] = !this.rootVisible;
                }
                // Repaints the tree column, since the root's visibility changes what it shows.
                this.gridCtrl.RefreshRange(GridRangeInfo.Col(1));
                // If the root was selected and is now hidden, DoSelectRow moves the selection to
                // row 1.
                this.EnsureVisibleSelection();
            }
        }

        private void DoMakeVisible(Int32 row) {
            // Ancestors are expanded top-down. The recursion makes the parent visible first, also
            // when it is expanded but hidden, then expands it, so each ExpandRow acts on a visible
            // node. This does not scroll; DoSelectRow scrolls afterwards.
            if (!this.IsVisible(row)) {
                RowTag tag = this.GetRowTag(row, true);
                if (tag.ParentRow >= 0) {
                    RowTag ptag = this.GetRowTag(tag.ParentRow, true);
                    this.DoMakeVisible(tag.ParentRow);
                    if (ptag.State != NodeState.Expanded) {
                        this.ExpandRow(tag.ParentRow, true);
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Finishes an edit: clears the edit state, passes the result to the model, raises
        /// TreeEditEvent and may restart the edit.
        /// </summary>
        private void OnEditDone (bool confirm)
		{
			if (!IsEditing)
				return;

			int row = editRow;
			int col = editCol;


			// Cleared before the model and grid calls below, so any nested call sees no active
			// edit and returns early.
			editRow = -1;
			editCol = -1;

			RowTag tag = GetRowTag (row, true);
			// The model returns false to ask for the edit again; the edit control's current value
			// is passed whether confirmed or not.
			bool triedit = !model.OnEndEdit (tag.Node, col, confirm, gridCtrl.CurrentCell.Renderer.ControlValue);

			if (onEdit != null)
				onEdit (this, new TreeEditEventArgs (confirm ? EditAction.Confirmed : EditAction.Canceled, tag.Node));

			gridCtrl.RefreshRange (GridRangeInfo.Cell (row + 1, col + 1));
			// Moves the current cell back to the first column of the same row.
			gridCtrl.CurrentCell.MoveTo (row + 1, 1);

			// A confirmed value rejected by the model reopens the edit on the same cell.
			if (triedit && confirm)
				BeginEdit (row, col, false);
		}


		/// <summary>
		/// Caret position inside the edited text box, used by the arrow key handling in
		/// OnCurrentCellKeyDown.
		/// </summary>
		private enum CursorPos {Unknown, Start, End, StartAndEnd, AllSelected, Inbetween};


        /// <summary>
        /// Checks run in order; for "abc" a caret at 3 gives End, at 0 gives Start, at 1 gives
        /// Inbetween, and a full selection gives AllSelected; without a text box the result is
        /// Unknown.
        /// </summary>
        private TreeGridControl.CursorPos GetTextCursorPos() {
            TextBoxBase tb = this.gridCtrl.CurrentCell.Renderer.Control as TextBoxBase;
            if (tb != null) {
                if (tb.TextLength <= 0) {
                    return CursorPos.StartAndEnd;
                }
                if (tb.SelectionStart == 0 && tb.SelectionLength == tb.TextLength) {
                    return CursorPos.AllSelected;
                }
                if (tb.SelectionStart + tb.SelectionLength >= tb.TextLength) {
                    return CursorPos.End;
                }
                if (tb.SelectionStart <= 0) {
                    return CursorPos.Start;
                }
                return CursorPos.Inbetween;
                
            }
            return CursorPos.Unknown;
        }

        /// <summary>
        /// Removes the text selection, leaving the caret at the start or, when moveToEnd is set,
        /// after the last character.
        /// </summary>
        private void TextDeselect(Boolean moveToEnd) {
            TextBoxBase tb = this.gridCtrl.CurrentCell.Renderer.Control as TextBoxBase;
            if (tb != null) {
                tb.SelectionLength = 0;
                if (moveToEnd) {
                    tb.SelectionStart = tb.TextLength;
                }
            }
            return;
        }

        /// <summary>
        /// Any alignment not listed maps to left.
        /// </summary>
        private static GridHorizontalAlignment TextAlignment2GridAlignment(TextAlignment align) {

            switch (align) {
            case TextAlignment.Center:
                return GridHorizontalAlignment.Center;
            case TextAlignment.Left:
                return GridHorizontalAlignment.Left;
            case TextAlignment.Right:
                return GridHorizontalAlignment.Right;
            }
            return GridHorizontalAlignment.Left;
        }

        /// <summary>
        /// Shares the visible width left after fixed columns among dynamic columns by weight; with
        /// 500 pixels, 100 fixed and weights 1 and 3, the columns get 100 and 300, each raised to
        /// its MinWidth if smaller.
        /// </summary>
        private void LayoutDynamicColumns() {
            Int32 tgcwidth = this.gridCtrl.ViewLayout.VscrollAreaBounds.Width;
            // Clamped at zero, so when fixed columns are wider than the view, dynamic columns fall
            // back to their MinWidth.
            Double tgt = Math.Max((tgcwidth - this.sumFixColWidths), 0);
            this.gridCtrl.BeginUpdate(BeginUpdateOptions.Invalidate);
            for (Int32 col = 0; col < this.NumColumns; col += 1) {
                ColumnInfo.Dynamic info = this.model.GetColumnInfo(col) as ColumnInfo.Dynamic;
                if (info != null) {
                    Int32 colwidth = Math.Max(info.MinWidth, (Int32)(tgt * info.Weight / this.sumDynColWeights));
                    this.gridCtrl.ColWidths[(col + 1)] = colwidth;
                }
            }
            this.gridCtrl.EndUpdate();
        }

        /// <summary>
        /// Raises TreeNodeStateChangedEvent only for a real change, so callers may pass equal
        /// states.
        /// </summary>
        private void FireTreeNodeChangedEvent(Object node, NodeState oldState, NodeState newState) {
            if (this.onNodeStateChanged != null && oldState != newState) {
                this.onNodeStateChanged(this, new TreeNodeStateChangedEventArgs(node, newState));
            }
            return;
        }

        /// <summary>
        /// Grid column 0 holds only row tags and is left alone; header row 0 gets column names, and
        /// data cells are filled by SetCellValue.
        /// </summary>
        protected virtual void OnQueryCellInfo(Object sender, GridQueryCellInfoEventArgs e) {
            if (this.model == null || e.ColIndex < 1) {
                return;
            }
            if (e.RowIndex == 0) {
                e.Style.CellValue = this.columnNames[(e.ColIndex - 1)];
                e.Handled = true;
                return;
            }
            if (e.RowIndex < 0) {
                return;
            }
            this.SetCellValue((e.RowIndex - 1), (e.ColIndex - 1), e.Style);
            return;
        }

        /// <summary>
        /// Repaints the whole row so every cell takes the selected colours.
        /// </summary>
        protected virtual void OnCurrentCellActivated(Object sender, EventArgs e) {
            GridCurrentCell current = this.gridCtrl.CurrentCell;
            Int32 row = current.RowIndex;
            if (row > 0) {
                this.gridCtrl.RefreshRange(GridRangeInfo.Row(row));
            }
        }

        /// <summary>
        /// Repaints the row being left so it returns to normal colours.
        /// </summary>
        protected virtual void OnCurrentCellDeactivated(Object sender, GridCurrentCellDeactivatedEventArgs e) {
            if (e.RowIndex > 0) {
                this.gridCtrl.RefreshRange(GridRangeInfo.Row(e.RowIndex));
            }
            return;
        }

        /// <summary>
        /// Picks text and back colours from the cell's state; the current-cell test uses only the
        /// row, so every cell of the selected row is coloured as selected.
        /// </summary>
        protected virtual void OnPrepareViewStyle(Object sender, GridPrepareViewStyleInfoEventArgs e) {
            Int32 row = e.RowIndex - 1;
            Int32 col = e.ColIndex - 1;
            if (row >= 0 && col >= 0) {
                Boolean cellhascurrent = this.gridCtrl.CurrentCell.HasCurrentCellAt(e.RowIndex);
                // Focus is part of the state, so the selected row is drawn with different colours
                // when the grid lacks focus.
                Boolean hasfocus = this.gridCtrl.ContainsFocus;
                Boolean editable = row == this.editRow && col == this.editCol;
                CustomCellStyle.CellState state = CustomCellStyle.GetCellState(cellhascurrent, hasfocus, editable);
                switch (state) {
                    case CustomCellStyle.CellState.Normal:
                        e.Style.TextColor = this.normalTextColor;
                        e.Style.BackColor = this.normalBackColor;
                        break;
        
                    case CustomCellStyle.CellState.Selected:
                        e.Style.TextColor = this.selTextColor;
                        e.Style.BackColor = this.selBackColor;
                        break;
        
                    case CustomCellStyle.CellState.SelectedNoFocus:
                        e.Style.TextColor = this.selNoFocusTextColor;
                        e.Style.BackColor = this.selNoFocusBackColor;
                        break;
        
                    case CustomCellStyle.CellState.Editing:
                        e.Style.TextColor = this.editTextColor;
                        e.Style.BackColor = this.editBackColor;
                        break;
                }
                RowTag tag = this.GetRowTag(row, false);
                if (tag != null) {
                    CellFlags flags = this.model.GetCellFlags(tag.Node, col);
                    // With CustomStyle set, the model can change the colours after seeing the
                    // state and the default colours.
                    if ((flags & CellFlags.CustomStyle) != 0) {
                        CustomCellStyle style = new CustomCellStyle(state, e.Style.TextColor, e.Style.BackColor);
                        this.model.OnCustomizeStyle(tag.Node, col, style);
                        e.Style.TextColor = style.TextColor;
                        e.Style.BackColor = style.BackColor;
                    }
                }
                // Controls hosted in a cell get the same colours as the cell.
                if (e.Style.Control != null) {
                    e.Style.Control.ForeColor = e.Style.TextColor;
                    e.Style.Control.BackColor = e.Style.BackColor;
                }
            }
            return;
        }

        /// <summary>
        /// Cells without the Editable flag are drawn with Enabled set to false.
        /// </summary>
        protected virtual void OnDrawCell(Object sender, GridDrawCellEventArgs e) {
            RowTag tag = this.GetRowTag((e.RowIndex - 1), false);
            if (tag != null) {
                CellFlags flags = this.model.GetCellFlags(tag.Node, (e.ColIndex - 1));
                e.Style.Enabled = (flags & CellFlags.Editable) != 0;
            }
            return;
        }

        /// <summary>
        /// Decides whether the grid may start editing the current cell and records the edited cell
        /// when it does.
        /// </summary>
        protected virtual void OnStartEditing(Object sender, CancelEventArgs e) {
            GridCurrentCell gcc = this.gridCtrl.CurrentCell;
            Int32 row = gcc.RowIndex - 1;
            Int32 col = gcc.ColIndex - 1;
            // A start on the cell already being edited goes ahead without calling the model again.
            if (row == this.editRow && col == this.editCol) {
                return;
            }
            // The tree column is never editable.
            if (col == 0) {
                e.Cancel = true;
                return;
            }
            RowTag tag = this.GetRowTag(row, false);
            if (tag == null) {
                e.Cancel = true;
                return;
            }
            CellFlags flags = this.model.GetCellFlags(tag.Node, col);
            CellFlags covflags = flags & CellFlags.TypeCovered;
            // Only text and list cells start a tracked edit; control cells return without
            // canceling and without setting editRow, so IsEditing stays false for them.
            switch (covflags) {
                case CellFlags.TypeText:
                case CellFlags.TypeList:
                    break;
        
                case CellFlags.TypeControl:
                    return;

                default:
                    e.Cancel = true;
                    return;
            }
            if ((flags & CellFlags.Editable) == 0) {
                e.Cancel = true;
                return;
            }
            // The model gets the last say and may veto the edit.
            if (!this.model.OnBeginEdit(tag.Node, col)) {
                e.Cancel = true;
                return;
            }
            // A previous edit on another cell is canceled before the new one is recorded.
            if (this.IsEditing) {
                this.EndEdit(false);
            }
            this.editRow = row;
            this.editCol = col;
            // Repaints the list cell so it shows the edit state just recorded.
            if (covflags == CellFlags.TypeList) {
                this.gridCtrl.CurrentCell.Refresh();
            }
            if (this.onEdit != null) {
                this.onEdit(this, new TreeEditEventArgs(EditAction.Begin, tag.Node));
            }
            return;
        }

        protected virtual void OnCellControlLostFocus(Object sender, ControlEventArgs e) {
            // Focus leaving the cell's edit control cancels the edit only when CancelOnFocusLost
            // is on.
            if (this.cancelOnFocusLost) {
                this.EndEdit(false);
            }
            return;
        }

        protected virtual void OnCurrentCellShowingDropDown(Object sender, GridCurrentCellShowingDropDownEventArgs e) {
            GridCurrentCell gcc = this.gridCtrl.CurrentCell;
            RowTag tag = this.GetRowTag((gcc.RowIndex - 1), false);
            if (tag != null) {
                CellFlags flags = this.model.GetCellFlags(tag.Node, (gcc.ColIndex - 1));
                // Non-editable cells cannot open their list.
                if ((flags & CellFlags.Editable) == 0) {
                    e.Cancel = true;
                }
            }
            return;
        }

        protected virtual void OnCurrentCellShowedDropDown(Object sender, EventArgs e) {
            GridCurrentCell gcc = this.gridCtrl.CurrentCell;
            GridComboBoxCellRenderer renderer = gcc.Renderer as GridComboBoxCellRenderer;
            if (renderer != null) {
                // With no current value, the list opens with no item selected.
                if (renderer.ControlValue == null || renderer.ControlValue.ToString().Length == 0) {
                    renderer.ListBoxPart.SelectedIndex = -1;
                }
            }
            return;
        }

        protected virtual void OnCurrentCellCloseDropDown(Object sender, PopupClosedEventArgs e) {
            // Done commits only when the cell was modified; Canceled always cancels; Deactivated
            // cancels only when CancelOnFocusLost is on and otherwise leaves the edit open.
            switch (e.PopupCloseType) {
                case PopupCloseType.Done:
                    this.OnEditDone(this.gridCtrl.CurrentCell.IsModified);
                    break;

                case PopupCloseType.Canceled:
                    this.OnEditDone(false);
                    break;

                case PopupCloseType.Deactivated:
                    if (this.cancelOnFocusLost) {
                        this.OnEditDone(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// While editing, Escape cancels and Return confirms; otherwise the keys act on the tree
        /// (collapse, expand, parent, first or last row) and Return may start an edit.
        /// </summary>
        protected virtual void OnCurrentCellKeyDown(Object sender, KeyEventArgs e) {
            if (this.IsEditing) {
                switch (e.KeyCode) {
                    case Keys.Escape:
                        this.EndEdit(false);
                        e.Handled = true;
                        return;
        
                    case Keys.Return:
                        this.EndEdit(true);
                        e.Handled = true;
                        return;
        
                    // A first Left on fully selected text only drops the selection; at the start
                    // of the text the key is swallowed so it does not leave the cell.
                    case Keys.Left:
                        TreeGridControl.CursorPos curposleft = this.GetTextCursorPos();
                        if (curposleft == CursorPos.AllSelected) {
                            this.TextDeselect(false);
                            e.Handled = true;
                            return;
                        }
                        if (curposleft == CursorPos.Start || curposleft == CursorPos.StartAndEnd) {
                            e.Handled = true;
                        }
                        return;
        
                    // A first Right on fully selected text moves the caret to the end; at the end
                    // of the text the key is swallowed so it does not leave the cell.
                    case Keys.Right:
                        TreeGridControl.CursorPos curposright = this.GetTextCursorPos();
                        if (curposright == CursorPos.AllSelected) {
                            this.TextDeselect(true);
                            e.Handled = true;
                            return;
                        }
                        if (curposright == CursorPos.End || curposright == CursorPos.StartAndEnd) {
                            e.Handled = true;
                        }
                        return;
                }
                return;
            }
            switch (e.KeyCode) {
                case Keys.Escape:
                // Escape and Delete are swallowed when not editing.
                case Keys.Delete:
                    e.Handled = true;
                    return;

                case Keys.Return:
                    if (this.editOnReturnColumn >= 0) {
                        this.BeginEdit(this.editOnReturnColumn, false);
                    }
                    e.Handled = true;
                    return;

                case Keys.Left:
                    // Shift+Left scrolls one page to the left instead of moving in the tree.
                    if (e.Shift) {
                        ScrollBarWrapper hs = this.gridCtrl.HScrollBar;
                        if (hs != null) {
                            hs.SendScrollMessage(ScrollEventType.LargeDecrement);
                        }
                    }
                    else {
                        Int32 orow = this.SelectedRow;
                        if (orow >= 0) {
                            RowTag tag = this.GetRowTag(orow, true);
                            switch (tag.State) {
                                case NodeState.Expanded:
                                    this.ExpandRow(orow, false);
                                    break;
                                case NodeState.Leaf:
                                case NodeState.CollapsedUnhandled:
                                case NodeState.Collapsed:
                                    // Left on a non-expanded node moves to its parent, except to a
                                    // hidden root from a depth-1 node.
                                    if (tag.ParentRow >= 0) {
                                        if (this.rootVisible || tag.Depth != 1) {
                                            this.SelectRow(tag.ParentRow, false);
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                    e.Handled = true;
                    return;

                case Keys.Right:
                    if (e.Shift) {
                        ScrollBarWrapper hs = this.gridCtrl.HScrollBar;
                        if (hs != null) {
                            hs.SendScrollMessage(ScrollEventType.LargeIncrement);
                        }
                    }
                    else {
                        Int32 orow = this.SelectedRow;
                        if (orow >= 0) {
                            RowTag tag = this.GetRowTag(orow, true);
                            switch (tag.State) {
                                case NodeState.Expanded:
                                    // In pre-order the first child directly follows its parent, so
                                    // Right on an expanded node selects row orow+1.
                                    this.SelectRow((orow + 1), false);
                                    break;
                                case NodeState.CollapsedUnhandled:
                                case NodeState.Collapsed:
                                    this.ExpandRow(orow, true);
                                    break;
                            }
                        }
                    }
                    e.Handled = true;
                    return;

                case Keys.Home:
                    if (this.NumRows > 0) {
                        // SelectRow steps from a hidden root to row 1, and from a hidden last row
                        // to its nearest visible ancestor.
                        this.SelectRow(0, false);
                    }
                    e.Handled = true;
                    return;

                case Keys.End:
                    if (this.NumRows > 0) {
                        this.SelectRow((this.NumRows - 1), false);
                    }
                    e.Handled = true;
                    return;
            }
        }

        protected virtual void OnCurrentCellKeyPress(Object sender, KeyPressEventArgs e) {
            // Tab characters are swallowed, so they are not entered into cells.
            if (e.KeyChar == '\t') {
                e.Handled = true;
            }
        }

        protected virtual void OnCurrentCellMoved(Object sender, GridCurrentCellMovedEventArgs e) {
            // Raises TreeSelectionChangedEvent only when the row differs from the one saved in
            // OnCurrentCellMoving.
            if (this.SelectedRow != this.prevSelRow) {
                if (this.onSelChanged != null) {
                    TreeSelectionChangedEventArgs arg = new TreeSelectionChangedEventArgs(this.SelectedNode);
                    this.onSelChanged(this, arg);
                }
                this.prevSelRow = this.SelectedRow;
            }
            return;
        }

        protected virtual void OnCurrentCellMoving(Object sender, GridCurrentCellMovingEventArgs e) {
            Int32 row = e.RowIndex - 1;
            // Only when CancelOnFocusLost is off: moving the current cell to a different cell
            // cancels the active edit.
            if (this.IsEditing && !this.cancelOnFocusLost) {
                Int32 col = e.ColIndex - 1;
                if (row != this.editRow || col != this.editCol) {
                    this.EndEdit(false);
                }
            }
            // Subscribers to TreeSelectionChangingEvent can veto a row change by setting Cancel; a
            // move to the header row gives a null new node.
            if (row != this.SelectedRow) {
                if (this.onSelChanging != null) {
                    Object newsel = null;
                    if (row >= 0) {
                        newsel = this.GetNodeOfRow(row);
                    }
                    TreeSelectionChangingEventArgs arg = new TreeSelectionChangingEventArgs(e.Cancel, this.SelectedNode, newsel);
                    this.onSelChanging(this, arg);
                    e.Cancel = arg.Cancel;
                }
                if (e.Cancel == false) {
                    // SelectedRow still gives the old row here, so prevSelRow keeps the row before
                    // the move for OnCurrentCellMoved.
                    this.prevSelRow = this.SelectedRow;
                }
            }
            return;
        }

        protected virtual void OnLayout(Object sender, LayoutEventArgs e) {
            if (this.gridCtrl != null) {
                // Widths of dynamic columns are recomputed on every layout pass, so they follow
                // the grid's size.
                if (this.sumDynColWeights > 0) {
                    this.LayoutDynamicColumns();
                }
            }
        }

        protected virtual void OnGotFocus(Object sender, EventArgs e) {
            Int32 row = this.SelectedRow;
            // Repaints the selected row so it switches between focused and unfocused selection
            // colours.
            if (row >= 0) {
                this.gridCtrl.RefreshRange(GridRangeInfo.Row(row + 1));
            }
            return;
        }

        protected virtual void OnFocusLost(Object sender, EventArgs e) {
            Int32 row = this.SelectedRow;
            if (row >= 0) {
                this.gridCtrl.RefreshRange(GridRangeInfo.Row(row + 1));
            }
            return;
        }

        private void OnTreeUpdate(Object sender, TreeUpdateEventArgs e) {
            // Maps each model update type to the matching public update method; for unknown nodes
            // those methods report through HandleError.
            switch (e.Type) {
                case TreeUpdateEventArgs.UpdateType.Cell:
                    this.UpdateCell(e.UpdateNode, e.UpdateColumn);
                    break;
                
                case TreeUpdateEventArgs.UpdateType.Node:
                    this.UpdateNode(e.UpdateNode);
                    break;

                case TreeUpdateEventArgs.UpdateType.SelectedRow:
                    this.UpdateSelectedRow();
                    break;

                case TreeUpdateEventArgs.UpdateType.VisibleCells:
                    this.UpdateVisibleCells();
                    break;

                case TreeUpdateEventArgs.UpdateType.Structure:
                    this.UpdateTreeStructure();
                    break;

                case TreeUpdateEventArgs.UpdateType.Columns:
                    this.UpdateColumnInfo();
                    break;

                case TreeUpdateEventArgs.UpdateType.All:
                    this.UpdateAll();
                    break;
            }
            return;
        }

		/// <summary>
		/// Incremental keeps existing tags, ExpandAll opens every parent, Recover restores old
		/// states, and RequestAll restores them and loads every node.
		/// </summary>
		private enum UpdateRowTagMode {Incremental = 0, ExpandAll = 1, Recover = 2, RequestAll = 3};

		#endregion

        #region Error handling
		/// <summary>
		/// Specifies how the TreeGridControl handles errors.
		/// </summary>
		/// <remarks>
		/// This has only an internal effect. Pulic methods of the TreeGridControl return no
		/// error value.
		/// </remarks>
		public enum ErrorHandlingMode
		{
			/// <summary>
			/// Throws an exceptiont.
			/// </summary>
			Exception,
			/// <summary>
			/// Sends an error message to the trace system.
			/// </summary>
			Trace,
			/// <summary>
			/// Ignores the error.
			/// </summary>
			Ignore
		};
		/// <summary>
		/// Reports an error, eventually.
		/// </summary>
		/// <remarks>
		/// The exact behaviour depends on <see cref="TreeGridControl.ErrorHandling"/>.
		/// </remarks>
		internal void HandleError (string method, string msg)
		{
			// The message names the method and the problem, formatted with the invariant culture.
			const string title = "KrcTreeGridLib.TreeGridControl";
			string errortext = String.Format (CultureInfo.InvariantCulture, "[{0}.{1}]: {2}.", 
                                                                                title, method, msg);

			// Ignore falls through with no action; callers then return their fallback value.
			switch (this.errorHandling)
			{
				case ErrorHandlingMode.Exception:
					// In Exception mode no caller reaches its fallback return.
					throw new TreeGridException (errortext);

				case ErrorHandlingMode.Trace:
					Trace.WriteLine (errortext);
					break;
			}
		}
		/// <summary>
		/// Valid rows run from 0 to NumRows-1; an empty grid rejects every row.
		/// </summary>
		bool CheckRowIndex (string method, int row)
		{
			if (row < 0 || row >= NumRows)
			{
				HandleError (method, "Row index " + row + " is out of range");
				return false;
			}
			return true;
		}
		bool CheckColumnIndex (string method, int col)
		{
			if (col < 0 || col >= NumColumns)
			{
				HandleError (method, "Column index " + col + " is out of range");
				return false;
			}
			return true;
		}
		bool CheckRowAndColumnIndex (string method, int row, int col)
		{
			// Short-circuits, so an invalid row reports one error and the column is not checked.
			return CheckRowIndex (method, row) && CheckColumnIndex(method, col);
		}
		#endregion
	}
}
