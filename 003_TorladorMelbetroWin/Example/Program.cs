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

namespace Torlador.Melbetro.Win.Example
{
    /// <summary>
    /// A menu editor: the menus in a grid, the chosen one in a field set (the flag editor for its
    /// environments), saved from the tool bar. Without --stay it goes through its forms in turn (an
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
            // the flag editor's items (the core loads them on a thread of its own)
            MyType.InitialEnum<EnvVersion>();
            while (MyType.GetEnumItems<EnvVersion>() == null)
                Thread.Sleep(10);

            Application.EnableVisualStyles();
            Application.Run(new MainForm(args.Contains("--stay")));
            Environment.Exit(0);
        }
    }

    class MainForm : Form
    {
        private readonly ObjectDataGridView<AppMenu> _grid = new ObjectDataGridView<AppMenu>(true) { Dock = DockStyle.Fill };
        private readonly FieldSetControl<AppMenu> _fields = new FieldSetControl<AppMenu>(ReadAlignmentType.LeftRight, 2) { Location = new Point(5, 20) };
        private readonly System.Windows.Forms.Timer _demo = new System.Windows.Forms.Timer { Interval = 1500 };
        private int _step;

        public MainForm(bool stay)
        {
            Size = new Size(800, 400);
            var menus = new[]
            {
                new AppMenu { Code = "home", Text = "首页", Width = 80, Enable = true, Env = EnvVersion.Release },
                new AppMenu { Code = "report", Text = "报表", Width = 100, Enable = true, Env = EnvVersion.Develop | EnvVersion.Alpha },
                new AppMenu { Code = "lab", Text = "实验室", Width = 120, Enable = false, Env = EnvVersion.Demo },
            };
            _grid.SetDataSource(menus);
            _fields.SetDataSource(menus);
            _grid.SelectionChanged += (s, e) =>
            {
                if (_grid.CurrentRow != null)
                    _fields.SetDataPosition(_grid.CurrentRow.Index, DataStateType.Normal);
            };

            var bar = new DynamicMenuStrip();
            bar.Items.Add("保存", null, (s, e) => { _fields.WriteValue(); _grid.Refresh(); });
            bar.Items.Add("详情", null, (s, e) => new FormDataView<AppMenu>(_fields.GetCurrentObject()).ShowDialog(this));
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
                case 0: // the second menu, edited: the flag editor set to Alpha | Beta, then saved
                    _grid.CurrentCell = _grid.Rows[1].Cells[0];
                    ((EnumTypeEditControl)_fields.FindControl("ctr_example_menu__env")).SetValue((int)(EnvVersion.Alpha | EnvVersion.Beta));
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
                    MultiLineMessageBox.Show(MultiLineMessageBoxInfoType.INFO_INFO, "菜单",
                        string.Join("\r\n", _grid.GetObjectList().Select(m => $"{m.Code}\t{m.Text}\t{m.Env}")),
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
