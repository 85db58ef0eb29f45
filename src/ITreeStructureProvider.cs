using System.Drawing;
using System.Collections;

namespace BelneVel.KrcTreeGridLib
{
	/// <summary>
	/// This interface must be implemented by the program that wants to view
	/// the tree structure.
	/// </summary>
	public interface ITreeStructureProvider
	{
		/// <summary>
		/// This is called to retrieve the number of columns of the tree grid.
		/// </summary>
		/// <returns>number of columns >= 1</returns>
		int GetNumColumns();

		/// <summary>
		/// Retrieves the info for a particular column.
		/// </summary>
		/// <param name="col">column to return info for</param>
		/// <returns>the info</returns>
		ColumnInfo GetColumnInfo(int col);

		/// <summary>
		/// The treegrid requests the root node of the tree to display.
		/// </summary>
		/// <returns>the root node</returns>
		object GetRoot();

		/// <summary>
		/// Requested to decide if +/- button should be drawn.
		/// </summary>
		/// <param name="node">the node</param>
		/// <returns>true if the node has children</returns>
		/// <exception cref="TreeGridException">is thrown if the node is not correct</exception>
		bool HasChildren(object node);

		/// <summary>
		/// Returns the children of the given node.
		/// </summary>
		/// <param name="node">the parent node</param>
		/// <returns>the children</returns>
		/// <exception cref="TreeGridException">is thrown if the node is not correct</exception>
		IList GetChildren(object node);

		/// <summary>
		/// Returns a flag set that describes the appearance and edit properties
		/// of the given cell.
		/// </summary>
		/// <param name="node">the node it refers to</param>
		/// <param name="col">the column it refers to</param>
		/// <returns>flags</returns>
		/// <exception cref="TreeGridException">is thrown if the call fails</exception>
		CellFlags GetCellFlags(object node, int col);

		/// <summary>
		/// Returns the value of the given cell.
		/// </summary>
		/// <param name="node">the node it refers to</param>
		/// <param name="col">the column it refers to</param>
		/// <returns>the value</returns>
		/// <exception cref="TreeGridException">is thrown if the call fails</exception>
		object GetCellValue(object node, int col);

		/// <summary>
		/// Returns an image of a node (not a cell!) depending on a given state.
		/// </summary>
		/// <param name="node">the node it refers to</param>
		/// <param name="state">the node's state</param>
		/// <returns>the image</returns>
		Image GetImage(object node, NodeState state);

		/// <summary>
		/// Informs the application that someone wants to edit
		/// a value.
		/// </summary>
		/// <param name="node">the node it refers to</param>
		/// <param name="col">the column it refers to</param>
		/// <returns>true if the value is editable, false otherwise</returns>
		/// <exception cref="TreeGridException">is thrown if the call fails</exception>
		bool OnBeginEdit(object node, int col);

		/// <summary>
		/// Informs the application that an editing is finished. If the editing
		/// was confirmed, a new value is transferred and the new value should
		/// be stored. The value is a string for a <see cref="CellFlags.TypeText"/>
		/// cell or the selected index for a <see cref="CellFlags.TypeList"/> cell.
		/// </summary>
		/// <param name="node">the node it refers to</param>
		/// <param name="col">the column it refers to</param>
		/// <param name="confirmed">true if confirmed (OK), false if aborted</param>
		/// <param name="newValue">the new value (only if confirmed)</param>
		/// <returns>true if the change is accepted, false otherwise</returns>
		/// <exception cref="TreeGridException">is thrown if the call fails</exception>
		bool OnEndEdit(object node, int col, bool confirmed, object newValue);

		/// <summary>
		/// Asks the provider to modify a CustomCellStyle object temporarily.
		/// </summary>
		/// <param name="node">the node this concerns</param>
		/// <param name="col">column index</param>
		/// <param name="style">the style object to modify</param>
		void OnCustomizeStyle(object node, int col, CustomCellStyle style);

		/// <summary>
		/// This event is fired if something changed within the tree.
		/// </summary>
		event TreeUpdateEventHandler Update;
	}
}
