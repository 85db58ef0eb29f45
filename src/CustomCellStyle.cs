using System.Drawing;

namespace BelneVel.KrcTreeGridLib {
	/// <summary>
	/// Returned by <see cref="TreeGridControl.CustomCellStyleNeeded"/>.
	/// </summary>
	public class CustomCellStyle {
		#region Enumeration CellState
		/// <summary>
		/// Provides information when the cell style should apply.
		/// </summary>
		public enum CellState {
			/// <summary>Normal cell without focus.</summary>
			Normal,
			/// <summary>Selected cell with focus.</summary>
			Selected,
			/// <summary>Selected cell without focus.</summary>
			SelectedNoFocus,
			/// <summary>Cell is being edited.</summary>
			Editing
		} // end of enumeration CellState
		#endregion

		#region Construction
		/// <summary>
		/// Creates a new style with the given parameters.
		/// </summary>
		/// <param name="state">Cell state.</param>
		/// <param name="colText">Text color.</param>
		/// <param name="colBack">Background color.</param>
		internal CustomCellStyle(CellState state, Color colText, Color colBack) {
			this.state = state;
			this.colText = colText;
			this.colBack = colBack;
		} // end of CustomCellStyle()
		#endregion

		#region Properties
		/// <summary>
		/// Gets the cell state.
		/// </summary>
		public CellState State {
			get { return state; }
		} // end of State

		/// <summary>
		/// Gets or sets the text color.
		/// </summary>
		public Color TextColor {
			get { return colText; }
			set { colText = value; }
		} // end of TextColor

		/// <summary>
		/// Gets or sets the background color.
		/// </summary>
		public Color BackColor {
			get { return colBack; }
			set { colBack = value; }
		} // end of BackColor
		#endregion

		#region Utility methods
		/// <summary>
		/// Finds the cell state given by the state flags of a Syncfusion grid cell.
		/// </summary>
		/// <param name="selected"><c>true</c> iff cell is selected.</param>
		/// <param name="focused"><c>true</c> iff cell has focus.</param>
		/// <param name="edit"><c>true</c> iff cell edit is active.</param>
		/// <returns>The associated cell state.</returns>
		internal static CellState GetCellState(bool selected, bool focused, bool edit) {
			// Editing takes precedence over selection, so an edited selected cell reports Editing.
			if (edit)
				return CellState.Editing;
			else if (selected) {
				if (focused)
					return CellState.Selected;
				else
					return CellState.SelectedNoFocus;
			} // end else if
			else
				return CellState.Normal;
		} // end of GetCellState()
		#endregion

		#region Internal data
		/// <summary>
		/// State is fixed at construction; only the colours can be changed by a handler.
		/// </summary>
		CellState state;
		Color colText;
		Color colBack;
		#endregion
	} // end of class CustomCellStyle
} // end of namespace
