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

namespace Tests.P019;

[Table("P019 item", "p019_item")]
public class P019Item : BizObjectBase
{
    [StringType("name", "name", 1, 50)]
    public string Name { get; set; }

    [IntegerType("qty", "qty", 2, 10)]
    public int Qty { get; set; }

    [NumericType("price", "price", 3, 10, 2)]
    public decimal Price { get; set; }

    public override void LogicDelete() => Flag = 1;
}

[Table("P019 dated", "p019_dated")]
public class P019Dated : BizObjectBase
{
    [DateTimeType("due", "due", 1, DefaultValue = null)]
    public DateTime Due { get; set; }

    [DateTimeType("start", "start", 2, DefaultValue = "2020-01-02 03:04:05")]
    public DateTime Start { get; set; }

    public override void LogicDelete() => Flag = 1;
}

[Table("P019 named", "p019_renamed")]
public class P019Named : BizObjectBase
{
    [StringType("name", "name", 1, 50)]
    public string Name { get; set; }

    public override void LogicDelete() => Flag = 1;
}

[Table("P019 renamed", "p019_renamed")]
public class P019Renamed : BizObjectBase
{
    [StringType("title", "title", 1, 50), OldName("name", "2")]
    public string Title { get; set; }

    public override void LogicDelete() => Flag = 1;
}

/// <summary>
/// The MySQL service (019) under the ORM (008), against MariaDB on 127.0.0.1:3306, database,
/// user and password `backend` (.ci/servers starts it, with the event scheduler on).
/// </summary>
[Collection(P013App.Name)]
public class MySqlServiceTests
{
    private readonly MySqlService _service = new MySqlService("127.0.0.1", "3306", "backend", "backend", "backend");
    private readonly IDBSession _session;

    public MySqlServiceTests(P013App app) => _session = new DefaultDBSession(_service);

    private P019Item[] NewTable()
    {
        MyType.InitialTableOrViewAsync<P019Item>(_session, TableExistOperationType.Drop).GetAwaiter().GetResult();
        var items = Enumerable.Range(1, 5).Select(i => new P019Item { Name = "n" + i, Qty = i, Price = i * 1.5m }).ToArray();
        foreach (var item in items)
            item.SetState(ObjectStateType.New);
        return MyType.SaveObjects(_session, null, items);
    }

    [Fact]
    public void TheOrmCreatesATableAndSavesQueriesPagesUpdatesAndDeletesItsRows()
    {
        var items = NewTable();

        Assert.Equal(new[] { "n3", "n4", "n5" }, MyType.GetObjects<P019Item>(_session, null, x => x.Qty > 2).Select(p => p.Name).OrderBy(n => n));
        var page2 = MyType.GetObjects<P019Item, int>(_session, null, x => x.Qty > 0, x => x.Qty, SortType.ASC, 2, 2);
        Assert.Equal(new[] { "n3", "n4" }, page2.Select(p => p.Name));

        var one = MyType.GetObject<P019Item>(_session, null, items[0].Key);
        Assert.Equal(1.5m, one.Price);
        one.Qty = 100;
        one.SetState(ObjectStateType.Update);
        MyType.SaveObject(_session, null, one);
        Assert.Equal(100, MyType.GetObject<P019Item>(_session, null, items[0].Key).Qty);

        MyType.DeleteObject(_session, null, items[1], DeleteType.Shift);
        Assert.Null(MyType.GetObject<P019Item>(_session, null, items[1].Key));
        Assert.Equal(4, MyType.GetObjects<P019Item>(_session, null, x => x.Qty > 0).Length);
    }

    [Fact]
    public void AReportJoinsTwoFilteredViewsWithTheirParameters()
    {
        NewTable();
        var left = MyType.GetReportService<P019Item>(_session).Select(x => x.Name).Where(x => x.Qty > 1).View("a");
        var right = MyType.GetReportService<P019Item>(_session).Select(x => x.Name).Where(x => x.Qty < 4).View("b");
        var joined = MyType.GetReportService(_session).Join(left, JoinType.Inner, right, "j").On("name", OperatorType.Equal, "name").Execute();
        Assert.Equal(new[] { "n2", "n3" }, joined.Rows.Cast<System.Data.DataRow>().Select(r => (string)r[0]).OrderBy(n => n));
    }

    [Fact]
    public void AnUnknownFieldAndADuplicateKeyComeBackAsTheErrorsTheCodeGives()
    {
        MyType.InitialTableOrViewAsync<P019Item>(_session, TableExistOperationType.Drop).GetAwaiter().GetResult();
        var items = NewTable(); // drops and creates the existing table: its unique indexes must come back

        DbExceptionMessage error = null;
        Assert.Null(_service.GetDataTable(m => error = m, "select `nosuch` from p019_item"));
        Assert.Equal(DbExceptionType.ColumnNotExists, error.ExceptionType);

        Assert.Equal(0, _service.ExecuteByTransaction(m => error = m, "insert into p019_item (`key`) values (@key)", _service.CreateParameter("@key", items[0].Key)));
        Assert.Equal(DbExceptionType.Unknown, error.ExceptionType);
        Assert.StartsWith("Duplicate entry", error.Message);
    }

    [Fact]
    public void ADbTimerRunsItsStatementAtTheGivenTimeAndIsDropped()
    {
        NewTable();
        var op = MyType.GetDBOperator<P019Item>(_session).Update(x => x.Name, "timer").Where(x => x.Qty == 4);
        op.ExecuteAt(DateTime.Now.AddSeconds(2));

        int Events() => Convert.ToInt32(_service.GetScalar(null, "select count(*) from information_schema.events where event_schema = @db and event_name = @name",
            System.Data.CommandType.Text, _service.CreateParameter("@db", "backend"), _service.CreateParameter("@name", op.Key.Replace("-", "_"))));
        Assert.Equal(1, Events());
        for (var i = 0; i < 50 && MyType.GetObjects<P019Item>(_session, null, x => x.Name == "timer").Length == 0; i++)
            Thread.Sleep(200);
        Assert.Equal(new[] { 4 }, MyType.GetObjects<P019Item>(_session, null, x => x.Name == "timer").Select(p => p.Qty));

        _service.DropTimer(op.Key);
        Assert.Equal(0, Events());
    }

    [Fact]
    public void TheTableSchemaReadBackGivesEachColumnTheModelsDataType()
    {
        NewTable();
        var columns = _service.GetDbTableSchemas("p019_item")[0].Columns.Where(c => c != null).ToDictionary(c => c.ColumnName, c => c.DataType);
        Assert.Equal(BaseDataType.Int, columns["id"]);
        Assert.Equal(BaseDataType.String, columns["name"]);
        Assert.Equal(BaseDataType.Int, columns["qty"]);
        Assert.Equal(BaseDataType.Numeric, columns["price"]);
        Assert.Equal(BaseDataType.DateTime, columns["create_time"]);

        // timestamp columns with no default or a string default
        DbExceptionMessage error = null;
        _service.CreateTable(m => error = m, MyType.GetType<P019Dated>().GetTableSchema(), "", "", TableExistOperationType.Drop);
        Assert.Null(error?.Message);
        Assert.Equal(BaseDataType.DateTime, _service.GetDbTableSchemas("p019_dated")[0].GetColumn("start").DataType);
    }

    [Fact]
    public void AColumnRenamedThroughItsOldNameKeepsItsValuesWhenOldColumnsAreDropped()
    {
        MyType.InitialTableOrViewAsync<P019Named>(_session, TableExistOperationType.Drop).GetAwaiter().GetResult();
        var named = new P019Named { Name = "kept" };
        named.SetState(ObjectStateType.New);
        MyType.SaveObject(_session, null, named);

        DbExceptionMessage error = null;
        _service.CreateTable(m => error = m, MyType.GetType<P019Renamed>().GetTableSchema(), "", "", TableExistOperationType.AlterAndDropColumn);
        Assert.Null(error?.Message);
        Assert.Equal("kept", MyType.GetObject<P019Renamed>(_session, null, named.Key).Title);
    }
}
