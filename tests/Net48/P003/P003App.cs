using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Torlador.Melbetro;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.Cache;
using Torlador.Melbetro.ORM.ClassModel;
using Xunit;

namespace Tests.P003
{
    /// <summary>
    /// The core's services and the ORM's model cache, as a program of the controls sets them up
    /// (the licence URL points at a port nothing listens on: the 20-minute window applies), and
    /// the flag editor's enum. Use it with [Collection(P003App.Name)].
    /// </summary>
    public sealed class P003App
    {
        public const string Name = "P003 app";

        public P003App()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ConsoleApplication.Create(new ApplicationOption("p003-test-project-00000000000001", "0a1b2c3d-4e5f-6a7b-8c9d-0e1f2a3b4c5e",
                $"http://127.0.0.1:{port}/project/regist", RegistMethodType.RemoteHost, SystemEnvironment.Development, LogLevel.Error));
            ServicesContainer.GetService<ICacheChannelHubService>().AddCacheChannel("FOR_MYTYPE", MyTypeCacheService.DefaultProvider, "MyType缓存通道");
            ServicesContainer.AddServices(new MyTypeCacheService("FOR_MYTYPE"));
            MyType.InitialEnum<EnvVersion>();
            Until(() => MyType.GetEnumItems<EnvVersion>() != null);
        }

        /// <summary>
        /// Shows the control in a form of its own.
        /// </summary>
        public static Form Show(Control control)
        {
            var form = new Form { Size = new System.Drawing.Size(800, 600) };
            form.Controls.Add(control);
            form.Show();
            return form;
        }

        /// <summary>
        /// Runs the message loop (the controls build their fields through BeginInvoke) until the
        /// condition holds.
        /// </summary>
        public static void Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(20))
                    throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }

    [CollectionDefinition(P003App.Name)]
    public class P003AppCollection : ICollectionFixture<P003App>
    {
    }

    [Table("P003订单", "p003_order")]
    public class P003Order : BizObjectBase
    {
        [StringType("code", "编码", 1, 50)]
        public string Code { get; set; }

        [IntegerType("qty", "数量", 2, 10)]
        public int Qty { get; set; }

        [IntegerType("enable", "可用", 3, 10)]
        public bool Enable { get; set; }

        [IntegerType("env", "适用环境", 4, 10)]
        public EnvVersion Env { get; set; }
    }

    [Table("P003明细", "p003_line")]
    public class P003Line : BizObjectBase
    {
        [StringType("name", "名称", 1, 50)]
        public string Name { get; set; }

        [IntegerType("qty", "数量", 2, 10)]
        public int Qty { get; set; }
    }

    /// <summary>
    /// An order with its lines (a model too: OperationBase reads its MyType, which needs the
    /// parameterless constructor).
    /// </summary>
    public class P003OrderLines : MajorSubObject<P003Order, P003Line>
    {
        public P003OrderLines() : base(null)
        {
        }

        public P003OrderLines(P003Order order, params P003Line[] lines) : base(null, order, lines)
        {
        }

        public override void LogicDelete()
        {
            GetMajor().LogicDelete();
        }
    }
}
