using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DALTATRO_Remote.Tests
{
    /// <summary>
    /// Tests in this assembly run one at a time (attribute above), because some change process-wide
    /// environment variables.
    /// </summary>
    public class GridFactoryTests
    {
        [Fact]
        public void CreateGridIsStyledReadOnlyAndSelectsWholeRows()
        {
            // The font is disposed with the test; the grid is created from it.
            using var font = new Font(GraphicsConfig.FONT_FAMILY, 9f);
            using DataGridView grid = GridFactory.CreateGrid(font);

            Assert.True(grid.ReadOnly);
            Assert.False(grid.AllowUserToAddRows);
            Assert.Equal(DataGridViewSelectionMode.FullRowSelect, grid.SelectionMode);
            Assert.Equal(Palette.MidnightBlue, grid.ColumnHeadersDefaultCellStyle.BackColor);
            Assert.Equal(Palette.AccentGold, grid.ColumnHeadersDefaultCellStyle.ForeColor);
            Assert.Equal(Palette.SlateBlue, grid.DefaultCellStyle.SelectionBackColor);
        }

        [Fact]
        public void AddTextColumnsAddsSortableColumnsInOrder()
        {
            using DataGridView grid = GridFactory.CreateGrid(SystemFonts.DefaultFont);
            GridFactory.AddTextColumns(grid, "User", "Host");

            Assert.Equal(new[] { "User", "Host" }, new[] { grid.Columns[0].HeaderText, grid.Columns[1].HeaderText });
            Assert.All(grid.Columns.Cast<DataGridViewColumn>(), c => Assert.Equal(DataGridViewColumnSortMode.Automatic, c.SortMode));
        }

        [Fact]
        public void RightClickSelectsOnlyTheRowUnderTheMouse()
        {
            using DataGridView grid = GridFactory.CreateGrid(SystemFonts.DefaultFont);
            GridFactory.AddTextColumns(grid, "User");
            grid.Rows.Add("a");
            grid.Rows.Add("b");
            // Row 0 starts selected, to show that a right-click moves the selection rather than
            // adding to it.
            grid.Rows[0].Selected = true;
            GridFactory.EnableRightClickSelection(grid);

            // OnCellMouseDown is protected, so reflection raises a right-click on column 0, row 1.
            typeof(DataGridView).GetMethod("OnCellMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(0, 1, 5, 5, new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0)) });

            Assert.False(grid.Rows[0].Selected);
            Assert.True(grid.Rows[1].Selected);
        }
    }
}
