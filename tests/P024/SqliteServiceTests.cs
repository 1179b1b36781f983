using System;
using System.IO;
using System.Linq;
using System.Threading;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Tests.P013;
using Tests.P019;
using Xunit;

namespace Tests.P024;

[Table("P024 entry", "p024_entry")]
public class P024Entry : BizObjectBase
{
    [IntegerType("order", "order", 1, 10)]   // a column named like an SQL keyword (014's dev_api has one)
    public int Order { get; set; }

    public override void LogicDelete() => Flag = 1;
}

[Table("P024 viewed", "p024_viewed")]
public class P024Viewed : BizObjectBase
{
    [ViewField(BaseDataType.Int, "qty", "qty", 1, "key", "key")]   // a view's field: it has no column type to render
    public int Qty { get; set; }

    public override void LogicDelete() => Flag = 1;
}

/// <summary>
/// The SQLite service (024) under the ORM (008), on a database file and in memory.
/// </summary>
[Collection(P013App.Name)]
public class SqliteServiceTests
{
    public SqliteServiceTests(P013App app)
    {
    }

    private static P019Item[] NewTable(IDBSession session)
    {
        MyType.InitialTableOrViewAsync<P019Item>(session, TableExistOperationType.Drop).GetAwaiter().GetResult();
        var items = Enumerable.Range(1, 5).Select(i => new P019Item { Name = "n" + i, Qty = i, Price = i * 1.5m }).ToArray();
        foreach (var item in items)
            item.SetState(ObjectStateType.New);
        return MyType.SaveObjects(session, null, items);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheOrmCreatesATableAndSavesQueriesPagesUpdatesAndDeletesItsRows(bool inMemory)
    {
        var file = Path.Combine(Path.GetTempPath(), "p024-" + Guid.NewGuid().ToString("N") + ".db");
        if (!inMemory)
            SqliteService.CreateFile(file);
        var session = new DefaultDBSession(inMemory ? new SqliteService(null) : new SqliteService(file, null));
        var items = NewTable(session);

        Assert.Equal(new[] { "n3", "n4", "n5" }, MyType.GetObjects<P019Item>(session, null, x => x.Qty > 2).Select(p => p.Name).OrderBy(n => n));
        var page2 = MyType.GetObjects<P019Item, int>(session, null, x => x.Qty > 0, x => x.Qty, SortType.ASC, 2, 2);
        Assert.Equal(new[] { "n3", "n4" }, page2.Select(p => p.Name));

        var one = MyType.GetObject<P019Item>(session, null, items[0].Key);
        one.Qty = 100;
        one.SetState(ObjectStateType.Update);
        MyType.SaveObject(session, null, one);
        Assert.Equal(100, MyType.GetObject<P019Item>(session, null, items[0].Key).Qty);

        MyType.DeleteObject(session, null, items[1], DeleteType.Shift);
        Assert.Null(MyType.GetObject<P019Item>(session, null, items[1].Key));
        Assert.Equal(4, MyType.GetObjects<P019Item>(session, null, x => x.Qty > 0).Length);
        if (!inMemory)
            File.Delete(file);
    }

    [Fact]
    public void ASavedRowGetsItsCreateAndModifyTimesAndAnUpdateChangesOnlyTheModifyTime()
    {
        var service = new SqliteService(null);
        var session = new DefaultDBSession(service);
        var key = NewTable(session)[0].Key;
        var saved = service.GetDataTable(null, "select create_time, modify_time from p019_item where qty = 1").Rows[0];
        Assert.All(new[] { saved[0], saved[1] }, t => Assert.InRange((DateTime)t, DateTime.Now.AddSeconds(-5), DateTime.Now));

        Thread.Sleep(1100);
        var one = MyType.GetObject<P019Item>(session, null, key);
        one.Qty = 100;
        one.SetState(ObjectStateType.Update);
        MyType.SaveObject(session, null, one);
        var updated = MyType.GetObject<P019Item>(session, null, key);
        Assert.Equal((DateTime)saved[0], updated.CreateTime);
        Assert.InRange(updated.ModifyTime, ((DateTime)saved[1]).AddSeconds(1), DateTime.Now);
    }

    [Fact]
    public void AColumnNamedLikeAnSqlKeywordGetsItsTable()
    {
        var session = new DefaultDBSession(new SqliteService(null));
        MyType.InitialTableOrViewAsync<P024Entry>(session, TableExistOperationType.Drop).GetAwaiter().GetResult();
        var entry = new P024Entry { Order = 3 };
        entry.SetState(ObjectStateType.New);
        MyType.SaveObject(session, null, entry);
        Assert.Equal(3, MyType.GetObject<P024Entry>(session, null, entry.Key).Order);
    }

    [Fact]
    public void AnUnknownFieldAndADuplicateIdComeBackAsTheErrorsTheCodeGives()
    {
        var service = new SqliteService(null);
        var session = new DefaultDBSession(service);
        var items = NewTable(session);
        var id = MyType.GetObject<P019Item>(session, null, items[0].Key).Id;

        DbExceptionMessage error = null;
        Assert.Null(service.GetDataTable(m => error = m, "select nosuch from p019_item"));
        Assert.Equal(DbExceptionType.Unknown, error.ExceptionType);
        Assert.Contains("no such column: nosuch", error.Message);

        Assert.Equal(0, service.ExecuteByTransaction(m => error = m, "insert into p019_item (id) values (@id)", service.CreateParameter("@id", id)));
        Assert.Contains("UNIQUE constraint failed: p019_item.id", error.Message);
    }

    [Fact]
    public void TheTableSchemaReadBackGivesEachColumnTheModelsDataType()
    {
        var service = new SqliteService(null);
        NewTable(new DefaultDBSession(service));
        var columns = service.GetDbTableSchemas("p019_item")[0].Columns.Where(c => c != null).ToDictionary(c => c.ColumnName, c => c.DataType);
        Assert.Equal(BaseDataType.Int, columns["id"]);
        Assert.Equal(BaseDataType.String, columns["name"]);
        Assert.Equal(BaseDataType.Int, columns["qty"]);
        Assert.Equal(BaseDataType.Numeric, columns["price"]);
        Assert.Equal(BaseDataType.DateTime, columns["create_time"]);
    }

    [Fact]
    public void DeletingWithALimitRemovesThatManyRows()
    {
        var session = new DefaultDBSession(new SqliteService(null));
        NewTable(session);
        MyType.GetType<P019Item>().DeleteObjects(session, null, x => x.Qty > 0, 2);
        Assert.Equal(3, MyType.GetObjects<P019Item>(session, null, x => x.Qty > 0).Length);
    }

    [Fact]
    public void AColumnWhoseTypeCannotBeRenderedFailsTheTable()
    {
        var schema = MyType.GetType<P024Viewed>().GetTableSchema();
        Assert.ThrowsAny<Exception>(() => new SqliteService(null).GetInitialTableSql(schema, "", "", TableExistOperationType.Drop));
    }
}
