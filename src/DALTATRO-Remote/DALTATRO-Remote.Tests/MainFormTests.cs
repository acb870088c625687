using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using App;
using Xunit;

namespace DALTATRO_Remote.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void WindowShowsTheCheckSessionsAndServersOfTheSampleFarm()
        {
            using var form = new MainForm();
            form.Show();
            var table = form.Controls.OfType<TableLayoutPanel>().Single();
            var grids = table.Controls.OfType<DataGridView>().ToList();
            var status = form.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Label>().Single();
            for (DateTime end = DateTime.Now.AddSeconds(30); grids[1].Rows.Count == 0 && DateTime.Now < end; Thread.Sleep(50))
                Application.DoEvents();

            Assert.Equal(GraphicsConfig.DC_CONNECTED_TEXT, status.Text);
            Assert.Equal(new[] { "Ada Lovelace", "Bob Jones" }, grids[0].Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value).OrderBy(v => v));
            Assert.Equal("RDSH01", grids[1].Rows[0].Cells[0].Value);
        }
    }
}
