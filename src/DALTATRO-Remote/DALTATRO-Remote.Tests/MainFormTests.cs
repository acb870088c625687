using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using App;
using Xunit;

namespace DALTATRO_Remote.Tests
{
    public class MainFormTests
    {
        /// <summary>
        /// Shows the form and pumps messages until the second grid has rows or 30 s pass, so
        /// results posted back to the UI thread get applied.
        /// </summary>
        private static (Label status, DataGridView[] grids) ShowAndRefresh(MainForm form)
        {
            form.Show();
            var table = form.Controls.OfType<TableLayoutPanel>().Single();
            var grids = table.Controls.OfType<DataGridView>().ToArray();
            var status = form.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Label>().Single();
            for (DateTime end = DateTime.Now.AddSeconds(30); grids[1].Rows.Count == 0 && DateTime.Now < end; Thread.Sleep(50))
                Application.DoEvents();
            return (status, grids);
        }

        [Fact]
        public void WindowShowsTheCheckSessionsAndServersOfTheSampleFarm()
        {
            using var form = new MainForm();
            var (status, grids) = ShowAndRefresh(form);

            Assert.Equal(GraphicsConfig.DC_CONNECTED_TEXT, status.Text);
            // The first grid's second column holds display names.
            Assert.Equal(new[] { "Ada Lovelace", "Bob Jones" }, grids[0].Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value).OrderBy(v => v));
            Assert.Equal("RDSH01", grids[1].Rows[0].Cells[0].Value);
        }

        // The app's settings are read once a process, so this window runs in an app domain of its own, with a config without Gateways.
        [Fact]
        public void WithoutTheGatewaysSettingSessionsAndServersAreStillListed()
        {
            // A copy of this test's config with the Gateways key removed.
            XDocument config = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            config.Descendants("add").Single(a => (string)a.Attribute("key") == "Gateways").Remove();
            string file = Path.GetTempFileName();
            config.Save(file);
            AppDomain domain = AppDomain.CreateDomain("WithoutGateways", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = file });
            try
            {
                // Settings are read once per app domain, so the form must be built inside the new
                // one.
                domain.DoCallBack(RefreshWithoutGateways);
                // Row counts are passed back through domain data.
                Assert.Equal((2, 1), ((int, int))domain.GetData("rows"));
            }
            finally
            {
                // The domain is unloaded and the temp config deleted even when the assertion
                // fails.
                AppDomain.Unload(domain);
                File.Delete(file);
            }
        }

        /// <summary>
        /// Runs inside the other domain and reports the row counts of both grids.
        /// </summary>
        private static void RefreshWithoutGateways()
        {
            using var form = new MainForm();
            var (_, grids) = ShowAndRefresh(form);
            AppDomain.CurrentDomain.SetData("rows", (grids[0].Rows.Count, grids[1].Rows.Count));
        }
    }
}
