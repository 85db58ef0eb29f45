using System.Drawing;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Grid;

namespace BelneVel.KrcTreeGridLib {
	/// <summary>
	/// Base controller for all <see cref="GridControlBase"/> cell renderer used in KRC TreeGrid.
	/// Adds some utility functions to the KRC TreeGrid model.
	/// </summary>
	internal abstract class GridCellRenderer : GridStaticCellRenderer {
		#region Constructors
		/// <summary>
		/// Constructs a new base renderer for a KRC TreeGrid cell.
		/// </summary>
		/// <param name="grid">Owner of the cell.</param>
		/// <param name="cellModel">Renderer model.</param>
		internal GridCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
			: base(grid, cellModel) {
		} // end of GridCellRenderer()
		#endregion

		#region Utility methods
		/// <summary>
		/// Gets the <see cref="TreeGridControl"/> containing this cell.
		/// </summary>
		protected TreeGridControl GetTreeGridControl() {
			// Null when the grid is not hosted directly inside a TreeGridControl; callers here
			// dereference the result without a check.
			TreeGridControl ctrl = Grid.Parent as TreeGridControl;
			return ctrl;
		} // end of GetTreeGridControl()
		#endregion
	} // end of class GridCellRenderer

	/// <summary>
	/// The model for a KRC picture cell.
	/// </summary>
	internal class PictureCellModel : GridStaticCellModel {
		/// <summary>
		/// Creates a new model for a KRC picture cell.
		/// </summary>
		/// <param name="grid">Owner of the model.</param>
		internal PictureCellModel(GridModel grid)
			: base(grid) {
			// Picture cells never float into neighbouring cells, so an image cannot spill past its
			// own column.
			AllowFloating = false;
		} // end of PictureCellModel()

		/// <see cref="GridCellModel.CreateRenderer"/>
		public override GridCellRendererBase CreateRenderer(
			GridControlBase control) {
			// Each grid control gets its own renderer bound to this shared model.
			return new PictureCellRenderer(control, this);
		} // end of CreateRenderer()
	} // end of class PictureCellModel

	/// <summary>
	/// Controller for KRC picture cells.
	/// </summary>
	internal class PictureCellRenderer : GridCellRenderer {
		#region Constructors
		/// <summary>
		/// Constructs a new renderer for a KRC picture cell.
		/// </summary>
		/// <param name="grid">Owner of the cell.</param>
		/// <param name="cellModel">Renderer model.</param>
		internal PictureCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
			: base(grid, cellModel) {
		} // end of PictureCellRenderer()
		#endregion

		#region Drawing
		/// <see cref="GridStaticCellRenderer.OnDraw"/>
		protected override void OnDraw(Graphics graphics,
			Rectangle rcCell, int row, int col, GridStyleInfo cellStyle) {

			// ignore the header row
			if (rcCell.IsEmpty || row < 1)
				return;

			// look for tag
			TreeGridControl ctrl = GetTreeGridControl();
			// Grid row 0 is the header, so grid row r maps to model row r - 1.
			RowTag tag = ctrl.GetRowTag(row - 1, false);
			if (tag == null)
				return;

			// get cell value
			Image image = cellStyle.CellValue as Image;
			// Cells whose value is not an Image draw nothing at all, not even a background.
			if (image == null)
				return;

			// determine size and position
			int w = image.Width;
			int h = image.Height;
			// Images are only scaled down, never up; the aspect ratio is kept, e.g. 32x16 in a 10
			// pixel row gives w = (int)(32*10/16 + 0.5) = 20, h = 10.
			if (h > rcCell.Height) {
				w = (int)((double)image.Width * (double)rcCell.Height /
					image.Height + 0.5);
				h = rcCell.Height;
			} // end if
			int yAlign = (rcCell.Top + rcCell.Bottom) / 2;

			// Any alignment other than Left, Center or Right leaves xAlign at 0, which places the
			// image at the panel's left edge rather than the cell's.
			int xAlign = 0;
			switch (cellStyle.HorizontalAlignment) {
				case GridHorizontalAlignment.Left: {
					xAlign = rcCell.Left + w / 2;
					break;
				} // end case
				case GridHorizontalAlignment.Center: {
					xAlign = (rcCell.Left + rcCell.Right) / 2;
					break;
				} // end case
				case GridHorizontalAlignment.Right: {
					xAlign = rcCell.Right - w / 2;
					break;
				} // end case
			} // end switch

			// draw the image
			Region clip = graphics.Clip;
			// Clipping to the cell keeps a wide image from painting over neighbours; the previous
			// clip is restored afterwards.
			graphics.IntersectClip(rcCell);
			graphics.DrawImage(image, xAlign - w / 2, yAlign - h / 2, w, h);
			graphics.Clip = clip;
			clip.Dispose();
		} // end of OnDraw()
		#endregion
	} // end of class PictureCellRenderer
} // end of namespace
