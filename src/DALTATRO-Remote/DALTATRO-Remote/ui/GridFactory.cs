using System.Drawing;
using System.Windows.Forms;

namespace App
{
    internal static class GridFactory
    {
        /// <summary>
        /// Builds a read-only grid with full-row multi-selection that the user cannot add, delete
        /// or resize rows in.
        /// </summary>
        public static DataGridView CreateGrid(Font font)
        {
            var grid = new DataGridView
            {
                Font = font,
                BackgroundColor = Palette.White,
                ForeColor = Palette.Charcoal,
                BorderStyle = BorderStyle.None,
                GridColor = Palette.Sand,
                RowHeadersVisible = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                ReadOnly = true,
                MultiSelect = true,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
                ColumnHeadersHeight = 30,
                CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal,
                EnableHeadersVisualStyles = false,
                RowTemplate = { Height = 26 },
                ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None,
            };
            // Header cells are drawn by PaintHeaderSeparator instead of with their standard
            // borders.
            grid.CellPainting += PaintHeaderSeparator;

            // These header colours only take effect because EnableHeadersVisualStyles is false
            // above.
            grid.ColumnHeadersDefaultCellStyle.BackColor = Palette.MidnightBlue;
            grid.ColumnHeadersDefaultCellStyle.ForeColor = Palette.AccentGold;
            grid.ColumnHeadersDefaultCellStyle.Font = new Font(GraphicsConfig.FONT_FAMILY, 9f, FontStyle.Bold);
            // Selection colours match the normal ones, so headers do not change colour when their
            // column is selected.
            grid.ColumnHeadersDefaultCellStyle.SelectionBackColor = Palette.MidnightBlue;
            grid.ColumnHeadersDefaultCellStyle.SelectionForeColor = Palette.AccentGold;
            grid.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grid.ColumnHeadersDefaultCellStyle.Padding = new Padding(0, 0, 0, 0);

            grid.DefaultCellStyle.BackColor = Palette.White;
            grid.DefaultCellStyle.ForeColor = Palette.Charcoal;
            grid.DefaultCellStyle.SelectionBackColor = Palette.SlateBlue;
            grid.DefaultCellStyle.SelectionForeColor = Palette.MistWhite;
            grid.DefaultCellStyle.Padding = new Padding(0, 0, 0, 0);
            grid.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            grid.AlternatingRowsDefaultCellStyle.BackColor = Palette.White;
            grid.AlternatingRowsDefaultCellStyle.ForeColor = Palette.Charcoal;
            grid.AlternatingRowsDefaultCellStyle.SelectionBackColor = Palette.SlateBlue;
            grid.AlternatingRowsDefaultCellStyle.SelectionForeColor = Palette.MistWhite;
            grid.AlternatingRowsDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            return grid;
        }

        public static void AddTextColumns(DataGridView grid, params string[] names)
        {
            foreach (string name in names)
            {
                grid.Columns.Add(new DataGridViewTextBoxColumn
                {
                    HeaderText = name,
                    SortMode = DataGridViewColumnSortMode.Automatic,
                    ReadOnly = true,
                });
            }
        }

        public static void EnableRightClickSelection(DataGridView grid)
        {
            grid.CellMouseDown += (sender, e) =>
            {
                // A right-click on an unselected row selects only that row. A right-click on an
                // already selected row keeps the current multi-selection. Header clicks (row -1)
                // are ignored.
                if (e.Button == MouseButtons.Right && e.RowIndex >= 0 && !grid.Rows[e.RowIndex].Selected)
                {
                    grid.ClearSelection();
                    grid.Rows[e.RowIndex].Selected = true;
                }
            };
        }

        private static void PaintHeaderSeparator(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Applies only to column header cells. Column -1 is the top-left corner cell, which
            // keeps its default painting.
            if (e.RowIndex == -1 && e.ColumnIndex >= 0)
            {
                e.Paint(e.CellBounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.Border);
                using var pen = new Pen(Palette.AccentGold, 1f);
                // Draws a 1px line at the right edge, inset 5px from top and bottom. With a 30px
                // header this gives a 20px separator.
                e.Graphics.DrawLine(pen, e.CellBounds.Right - 1, e.CellBounds.Top + 5, e.CellBounds.Right - 1, e.CellBounds.Bottom - 5);
                // Without this, the default painting would run afterwards and draw over the
                // separator.
                e.Handled = true;
            }
        }
    }
}
