using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace App
{
    /// <summary>
    /// The four grids fill the 2x2 table in the order added: sessions and servers on top, results
    /// and details below.
    /// </summary>
    internal class MainForm : Form
    {
        private readonly Font font = new Font(GraphicsConfig.FONT_FAMILY, 9f);
        private readonly Label status = new Label { AutoSize = true, Anchor = AnchorStyles.Left };
        private readonly Button refresh = new Button { Text = GraphicsConfig.REFRESH_TEXT, AutoSize = true };
        private readonly TextBox search = new TextBox { Width = 240 };
        private readonly DataGridView sessions;
        private readonly DataGridView servers;
        private readonly DataGridView results;
        private readonly DataGridView details;

        public MainForm()
        {
            Text = GraphicsConfig.WINDOW_TITLE;
            Size = new Size(1200, 760);
            BackColor = Palette.MistWhite;
            sessions = Grid(GraphicsConfig.COLUMN_USER, GraphicsConfig.COLUMN_NAME, GraphicsConfig.COLUMN_HOST, GraphicsConfig.COLUMN_STATE,
                GraphicsConfig.COLUMN_CLIENT, GraphicsConfig.COLUMN_IDLE, GraphicsConfig.COLUMN_LOGON, GraphicsConfig.COLUMN_ID);
            servers = Grid(GraphicsConfig.COLUMN_SERVER, GraphicsConfig.COLUMN_ADDRESS, GraphicsConfig.COLUMN_ONLINE,
                GraphicsConfig.COLUMN_BUILD, GraphicsConfig.COLUMN_SESSIONS, GraphicsConfig.COLUMN_DISK);
            results = Grid(GraphicsConfig.FIELD_EMAIL, GraphicsConfig.FIELD_SAM);
            details = Grid(GraphicsConfig.COLUMN_FIELD, GraphicsConfig.COLUMN_VALUE);

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 2 };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 60));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 40));
            table.Controls.AddRange(new Control[] { sessions, servers, results, details });
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            bar.Controls.AddRange(new Control[] { refresh, search, status });
            // The table is added before the bar because the last-added docked control is laid out
            // first, so the bar takes the top strip and the table fills the rest.
            Controls.Add(table);
            Controls.Add(bar);

            refresh.Click += (sender, e) => RefreshAll();
            search.KeyDown += (sender, e) => { if (e.KeyCode == Keys.Enter) Search(search.Text); };
            // The number is the column holding the account: User for sessions, the SAM column for
            // search results.
            sessions.SelectionChanged += (sender, e) => ShowDetails(sessions, 0);
            results.SelectionChanged += (sender, e) => ShowDetails(results, 1);
            Load += (sender, e) => RefreshAll();
        }

        private DataGridView Grid(params string[] columns)
        {
            DataGridView grid = GridFactory.CreateGrid(font);
            grid.Dock = DockStyle.Fill;
            GridFactory.AddTextColumns(grid, columns);
            GridFactory.EnableRightClickSelection(grid);
            return grid;
        }

        private static void Fill(DataGridView grid, IEnumerable<object[]> rows)
        {
            grid.Rows.Clear();
            foreach (object[] row in rows) grid.Rows.Add(row);
        }

        /// <summary>
        /// Refresh stays disabled during a pass so clicks cannot start overlapping passes; the
        /// lists still load when the directory test fails, with its error in the status.
        /// </summary>
        private async void RefreshAll()
        {
            refresh.Enabled = false;
            (bool connected, string? error) = await Task.Run(DirectoryAvailability.TestDirectoryConnection);
            status.Text = connected ? GraphicsConfig.DC_CONNECTED_TEXT : error;

            string ou = ConfigurationManager.AppSettings["SessionHostsOu"];
            string[] gateways = ConfigurationManager.AppSettings["Gateways"]?.Split(',') ?? new string[0];
            // The queries run off the UI thread; the grids are filled after the await, back on it.
            var (hosts, found, probed) = await Task.Run(() =>
            {
                // ToDictionary throws on a repeated computer name, so names in the OU must be
                // unique.
                Dictionary<string, string> addresses = HostQueries.GetDomainComputers(ou).ToDictionary(h => h.Name, h => h.Address);
                var named = HostQueries.QueryHostsParallel(addresses.Keys, gateways)
                    .Select(s => new object[] { s.Name, UserDirectory.GetDisplayName(s.Name), s.Source, s.State, s.Address, s.IdleText, s.LogonTime?.ToString("g"), s.SessionId })
                    .ToList();
                return (addresses, named, HostQueries.ProbeHosts(addresses.Keys));
            });
            Fill(sessions, found);
            // Each probed server must be a key of hosts, or the lookup throws.
            Fill(servers, probed.Select(s => new object[] { s.Server, hosts[s.Server],
                s.IsOnline ? GraphicsConfig.ONLINE_TEXT : GraphicsConfig.OFFLINE_TEXT, s.Build, s.SessionCount, s.DiskUsed }));
            refresh.Enabled = true;
        }

        private async void Search(string name)
        {
            List<ItemMetadata> found = await Task.Run(() => HostQueries.GetPeopleByName(name));
            Fill(results, found.Select(r => new object[] { r.Name, r.Account }));
        }

        private async void ShowDetails(DataGridView grid, int accountColumn)
        {
            // Selection can be empty, for instance after Fill clears the grid; nothing is shown
            // then.
            if (grid.SelectedRows.Count == 0) return;
            string account = grid.SelectedRows[0].Cells[accountColumn].Value as string;
            Dictionary<string, string> attributes = await Task.Run(() => UserDirectory.GetUserAttributes(account));
            Fill(details, attributes.Select(a => new object[] { a.Key, a.Value }));
        }
    }
}
