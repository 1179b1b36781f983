using System;
using System.Linq;
using System.Threading;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Tests.P013;
using Xunit;
using Xunit.Abstractions;

namespace Tests.P019;

[Table("P019 item", "p019_item")]
public class P019Item : BizObjectBase
{
    [StringType("name", "name", 1, 50)]
    public string Name { get; set; }

    [IntegerType("qty", "qty", 2, 10)]
    public int Qty { get; set; }

    public override void LogicDelete() { Flag = 1; }
}

[Collection(P013App.Name)]
public class MySqlOrmTests
{
    private readonly ITestOutputHelper _out;
    public MySqlOrmTests(P013App app, ITestOutputHelper output) { _out = output; }

    [Fact]
    public void Explore()
    {
        var service = new MySqlService("127.0.0.1", "3306", "backend", "backend", "backend");
        var session = new DefaultDBSession(service);
        var sqls = service.GetInitialTableSql(MyType.GetType<P019Item>().GetTableSchema(), "", "", TableExistOperationType.Drop);
        foreach (var s in sqls) _out.WriteLine(s);
        var n = MyType.InitialTableOrViewAsync<P019Item>(session, TableExistOperationType.Drop).Result;
        _out.WriteLine("init " + n);
        var items = Enumerable.Range(1, 5).Select(i => new P019Item { Name = "n" + i, Qty = i }).ToArray();
        var saved = MyType.SaveObjects(session, null, items);
        _out.WriteLine("saved " + saved.Length);
        var got = MyType.GetObjects<P019Item>(session, null, x => x.Qty > 2);
        _out.WriteLine("got " + got.Length);
        var page = MyType.GetObjects<P019Item, int>(session, null, x => x.Qty > 0, x => x.Qty, SortType.ASC, 2, 2);
        _out.WriteLine("page " + string.Join(",", page.Select(p => p.Name)));
        var one = MyType.GetObject<P019Item>(session, null, items[0].Key);
        _out.WriteLine("one " + one?.Name + " state " + one?.GetType());
        one.Qty = 100;
        MyType.SaveObject(session, null, one);
        _out.WriteLine("after update " + MyType.GetObject<P019Item>(session, null, items[0].Key).Qty);
        var d1 = MyType.DeleteObject(session, null, items[1]);
        _out.WriteLine("logic delete " + d1 + " flag " + MyType.GetObject<P019Item>(session, null, items[1].Key)?.Flag);
        var d2 = MyType.DeleteObject(session, null, items[2], DeleteType.Shift);
        _out.WriteLine("shift delete " + d2 + " left " + MyType.GetObjects<P019Item>(session, null, x => x.Qty > 0).Length);
        var dup = new P019Item { Key = items[0].Key, Name = "dup", Qty = 7 };
        MyType.SaveObject(session, null, dup);
        _out.WriteLine("dup rows " + MyType.GetObjects<P019Item>(session, null, x => x.Name == "dup").Length);
        var r = MyType.GetDBOperator<P019Item>(session).Insert(x => x.Key, items[0].Key).Execute(-1);
        _out.WriteLine("dbop dup insert " + r);
        DbExceptionMessage err = null;
        var dt = service.GetDataTable(m => err = m, "select nosuch from p019_item");
        _out.WriteLine("unknown col " + err?.ExceptionType + " " + err?.Message + " dt " + (dt == null));
        var n2 = service.ExecuteByTransaction(m => err = m, "insert into p019_item (`key`) values (@k)", service.CreateParameter("@k", items[0].Key));
        _out.WriteLine("dup " + n2 + " " + err?.ExceptionType + " " + err?.Message);
        var t = MyType.GetDBOperator<P019Item>(session).Update(x => x.Name, "timer").Where(x => x.Qty == 4).ExecuteAt(DateTime.Now.AddSeconds(1));
        _out.WriteLine("timer " + t);
        Thread.Sleep(2500);
        foreach (var s2 in service.GetInitialTableSql(MyType.GetType<P019Item>().GetTableSchema(), "", "", TableExistOperationType.Alter)) _out.WriteLine("ALTER: " + s2);
        DbExceptionMessage e3 = null;
        var alterN = service.CreateTable(m => e3 = m, MyType.GetType<P019Item>().GetTableSchema(), "", "", TableExistOperationType.Alter);
        _out.WriteLine("alter err " + e3?.Message);
        _out.WriteLine("after timer " + MyType.GetObjects<P019Item>(session, null, x => x.Qty == 4)[0].Name);
    }
}
