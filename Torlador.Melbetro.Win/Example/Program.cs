using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.Cache;
using Torlador.Melbetro.Win.DataControls;
using Torlador.Ladder.Wechat.Core;
using Torlador.Ladder.Wechat.Models;

namespace Torlador.Melbetro.Win.Example
{
    /// <summary>
    /// A Wechat app configuration editor (007's VxConfig): the configurations in a grid, the chosen
    /// one in a field set (the enum editor for its app type), saved from the tool bar. Without --stay it goes through its forms in turn (an
    /// edit, the data form, the wait form, the message box) and closes itself.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // the core's services (registration with the licence stand-in, else its 20-minute window)
            // and the ORM's model cache, which the controls read the models' fields from
            ConsoleApplication.Create(new ApplicationOption("example-003-win-00000000000000001", "3c0e2a4b-5d6f-4a1b-9c2d-3e4f5a6b7c8d",
                "http://127.0.0.1:5100/project/regist", RegistMethodType.RemoteHost, SystemEnvironment.Development, Log.LogLevel.Error));
            ServicesContainer.GetService<ICacheChannelHubService>().AddCacheChannel("FOR_MYTYPE", MyTypeCacheService.DefaultProvider, "MyType缓存通道");
            ServicesContainer.AddServices(new MyTypeCacheService("FOR_MYTYPE"));
            // the enum editor's items (the core loads them on a thread of its own)
            MyType.InitialEnum<AppType>();
            while (MyType.GetEnumItems<AppType>() == null)
                Thread.Sleep(10);

            Application.EnableVisualStyles();
            Application.Run(new MainForm(args.Contains("--stay")));
            Environment.Exit(0);
        }
    }

    class MainForm : Form
    {
        private readonly ObjectDataGridView<VxConfig> _grid = new ObjectDataGridView<VxConfig>(true) { Dock = DockStyle.Fill };
        private readonly FieldSetControl<VxConfig> _fields = new FieldSetControl<VxConfig>(ReadAlignmentType.LeftRight, 2) { Location = new Point(5, 20) };
        private readonly System.Windows.Forms.Timer _demo = new System.Windows.Forms.Timer { Interval = 1500 };
        private int _step;

        public MainForm(bool stay)
        {
            Size = new Size(800, 480);
            var configs = new[]
            {
                new VxConfig { AppName = "服务号", AppId = "wx0000000000000001", AppType = AppType.ServiceMp, MerchId = "1900000001", Status = 1 },
                new VxConfig { AppName = "订阅号", AppId = "wx0000000000000002", AppType = AppType.SubscribeMp, Status = 1 },
                new VxConfig { AppName = "移动应用", AppId = "wx0000000000000003", AppType = AppType.App, MerchId = "1900000003" },
            };
            _grid.SetDataSource(configs);
            _fields.SetDataSource(configs);
            _grid.SelectionChanged += (s, e) =>
            {
                if (_grid.CurrentRow != null)
                    _fields.SetDataPosition(_grid.CurrentRow.Index, DataStateType.Normal);
            };

            var bar = new DynamicMenuStrip();
            bar.Items.Add("保存", null, (s, e) => { _fields.WriteValue(); _grid.Refresh(); });
            bar.Items.Add("详情", null, (s, e) => new FormDataView<VxConfig>(_fields.GetCurrentObject()).ShowDialog(this));
            var box = new GroupBox { Dock = DockStyle.Right, Width = 280 };
            box.Controls.Add(_fields);
            Controls.AddRange(new Control[] { _grid, box, bar });

            if (!stay)
            {
                _demo.Tick += Demo;
                _demo.Start();
            }
        }

        /// <summary>
        /// One step a tick; a dialog of a step is closed by the next tick of a timer of its own.
        /// </summary>
        private void Demo(object sender, EventArgs e)
        {
            _demo.Stop();
            switch (_step++)
            {
                case 0: // the second configuration, edited: the enum editor set to App, then saved
                    _grid.CurrentCell = _grid.Rows[1].Cells["col_AppType"];
                    ((ComboBox)_fields.FindControl("ctr_vx_config__app_type")).SelectedValue = AppType.App;
                    Controls.OfType<DynamicMenuStrip>().First().Items[0].PerformClick();
                    break;
                case 1:
                    CloseLater();
                    Controls.OfType<DynamicMenuStrip>().First().Items[1].PerformClick();
                    break;
                case 2: // closes itself
                    new FormWait(null, 1500, "正在处理,请稍候...").ShowDialog(this);
                    break;
                case 3:
                    CloseLater();
                    MultiLineMessageBox.Show(MultiLineMessageBoxInfoType.INFO_INFO, "微信配置",
                        string.Join("\r\n", _grid.GetObjectList().Select(c => $"{c.AppName}\t{c.AppId}\t{c.AppType}")),
                        MultiLineMessageBoxButton.BUTTON_OK, MultiLineMessageBoxButton.BUTTON_CLOSE);
                    break;
                default:
                    Close();
                    return;
            }
            _demo.Start();
        }

        private void CloseLater()
        {
            var closer = new System.Windows.Forms.Timer { Interval = 1500 };
            closer.Tick += (s, e) =>
            {
                closer.Dispose();
                Application.OpenForms.Cast<Form>().Last().Close();
            };
            closer.Start();
        }
    }
}
