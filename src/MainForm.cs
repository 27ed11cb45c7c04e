/*
 * The main window: a top strip with a SpinButton and the language button, above DarkTabs with
 * four tabs. Caption sets every caption when the window opens and again after each language
 * switch.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DriverToolkitLite
{
    internal sealed class MainForm : Form
    {
        readonly DarkTabs _tabs = new DarkTabs { Dock = DockStyle.Fill };
        readonly Button _lang = new Button { Dock = DockStyle.Right, Width = 60, FlatStyle = FlatStyle.Flat, ForeColor = Color.Gainsboro };

        public MainForm()
        {
            Text = "Driver Toolkit Lite";
            Icon = FacadeAssets.ExeIcon();
            BackColor = Color.FromArgb(24, 26, 33);
            ClientSize = new Size(780, 480);
            for (int i = 0; i < 4; i++) _tabs.TabPages.Add(new TabPage { BackColor = BackColor });
            Panel strip = new Panel { Dock = DockStyle.Top, Height = 44, Padding = new Padding(4) };
            strip.Controls.Add(new SpinButton { Dock = DockStyle.Left });
            strip.Controls.Add(_lang);
            // The button shows the next language, so its own label, lower-cased, is the code.
            _lang.Click += (s, e) => { L10N.Force(_lang.Text.ToLowerInvariant(), true); Caption(); };
            Controls.Add(_tabs);
            Controls.Add(strip);
            Caption();
        }

        void Caption()
        {
            _tabs.TabPages[0].Text = L10N.T("Устройства", "Devices");
            _tabs.TabPages[1].Text = L10N.T("Программы", "Programs");
            _tabs.TabPages[2].Text = L10N.T("Автозагрузка", "Startup");
            _tabs.TabPages[3].Text = L10N.T("Оптимизация", "Optimization");
            _lang.Text = L10N.NextLabel();
        }
    }
}
