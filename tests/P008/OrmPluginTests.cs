using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using Tests.P009;
using Tests.P013;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.AOP;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.Core;
using Xunit;

namespace Tests.P008;

/// <summary>the models of the tests' ORM plug-in</summary>
public interface IP008PluginModel : IBizObject
{
}

[UsingObjectCache(10)]
[UsingModelAop(typeof(P008NoteAop))]
[Table("P008便签", "p008_note")]
public class P008Note : BizObjectBase, IP008PluginModel
{
    [StringType("text", "内容", 1, 50)]
    public string Text { get; set; }
}

/// <summary>refuses notes with the text "refused"; records what it saw inserted</summary>
public class P008NoteAop : ModelAopService<P008Note>
{
    public static readonly ConcurrentBag<string> Inserted = new();

    protected override IDBSession DbSession => Torlador.Melbetro.Developer.Config.GetConfig().DbSession;

    public override IMonitorInfo GetMonitorInfo() => null;

    public override bool OnInserting(IDataOwner owner, P008Note obj) => obj.Text != "refused";

    public override void OnInserted(IDataOwner owner, P008Note obj) => Inserted.Add(obj.Key + ":" + obj.Text);
}

/// <summary>an item with its sub items</summary>
public class P008ItemLines : MajorSubObject<P008Item, P008Item>
{
    public P008ItemLines() : base(null)
    {
    }

    public P008ItemLines(IDBSession session, P008Item item, params P008Item[] lines) : base(session, item, lines)
    {
    }

    public override void LogicDelete() => GetMajor().LogicDelete();
}

/// <summary>
/// The ORM jobs as the started program (009's WebApplication) joins them: an ORM plug-in over its MariaDB session,
/// the MyType and object caches and the model AOP factory the application registers.
/// </summary>
[Collection(P013App.Name)]
public class OrmPluginTests : IClassFixture<P009Server>
{
    private static IDBSession Session => Torlador.Melbetro.Developer.Config.GetConfig().DbSession;

    public OrmPluginTests(P009Server server)
    {
    }

    private static long TableCount() => Convert.ToInt64(Session.DbService.GetScalar(m => { },
        "select count(*) from information_schema.tables where table_schema = database() and table_name = 'p008_note'", CommandType.Text));

    [Fact]
    public void ThePluginFindsTheModelsOfItsAssemblyCreatesTheirTablesAndTheMyTypeCacheServesThem()
    {
        Session.DbService.ExecuteByTransaction(m => { }, "drop table if exists p008_note");
        var plugin = new OrmMetaPlugin(typeof(P008Note).Assembly, "P008", Session, false, typeof(IP008PluginModel));
        plugin.Initial(t => { }, e => throw new Exception(e));

        Assert.Equal(new[] { typeof(P008Note) }, plugin.ModelTypes);
        plugin.InitialTablesAndViewsAsync().Wait();
        Assert.Equal(1, TableCount());
        // the schema comes from the application's MyType cache
        var cached = ServicesContainer.GetService<IMyTypeCacheService>().GetByFullName(typeof(P008Note).FullName);
        Assert.Same(MyType.GetType<P008Note>(), cached);
        Assert.Equal("p008_note", cached.GetTableSchema().Table.Name);
    }

    [Fact]
    public void ASaveRunsTheModelsAopHooksAndAReadObjectIsServedFromTheObjectCache()
    {
        MyType.InitialTableOrViewAsync<P008Note>(Session, TableExistOperationType.Alter).Wait();
        var kept = new P008Note { Text = "kept-" + Guid.NewGuid().ToString("N")[..8] };
        var refused = new P008Note { Text = "refused" };
        kept.SetState(ObjectStateType.New);
        refused.SetState(ObjectStateType.New);
        MyType.SaveObjects(Session, null, kept, refused);

        Assert.Null(MyType.GetObject<P008Note>(Session, null, refused.Key));
        Assert.Contains(kept.Key + ":" + kept.Text, P008NoteAop.Inserted);
        Assert.DoesNotContain(P008NoteAop.Inserted, s => s.StartsWith(refused.Key));

        // read once from the table, then from the cache: a change made behind the ORM is not seen
        Assert.Equal(kept.Text, MyType.GetObject<P008Note>(Session, null, kept.Key).Text);
        Session.DbService.ExecuteByTransaction(m => { }, "update p008_note set text = 'changed' where `key` = @k", Session.DbService.CreateParameter("@k", kept.Key));
        Assert.Equal(kept.Text, MyType.GetObject<P008Note>(Session, null, kept.Key).Text);
        Assert.Equal(kept.Text, ServicesContainer.GetService<IObjectCacheService>().GetData<P008Note>(kept.Key).Text);
    }

    [Fact]
    public void AMajorAndItsSubsAreDeletedAsTheDeleteTypeSays()
    {
        MyType.InitialTableOrViewAsync<P008Item>(Session, TableExistOperationType.Alter).Wait();
        var items = new[] { new P008Item { Name = "major" }, new P008Item { Name = "sub" } };
        MyType.SaveObjects(Session, null, items);
        var loaded = items.Select(i => MyType.GetObject<P008Item>(Session, null, i.Key)).ToArray();
        long Rows(string where) => Convert.ToInt64(Session.DbService.GetScalar(m => { },
            "select count(*) from p008_item where `key` in (@a, @b)" + where, CommandType.Text,
            Session.DbService.CreateParameter("@a", items[0].Key), Session.DbService.CreateParameter("@b", items[1].Key)));

        // a logic delete marks the rows and keeps them; None takes the table's default, which removes them
        new P008ItemLines(Session, loaded[0], loaded[1]).Delete(DeleteType.Logic);
        Assert.Equal(2, Rows(" and flag < 0"));
        new P008ItemLines(Session, loaded[0], loaded[1]).Delete(DeleteType.None);
        Assert.Equal(0, Rows(""));

        // a physical delete of objects not read from the table writes no row
        MyType.GetType<P008Item>().DeleteObjects(Session, null, items, DeleteType.Shift);
        Assert.Equal(0, Rows(""));
    }

    [Fact]
    public void AnUpdatedTextWithAQuoteIsStoredAsGiven()
    {
        MyType.InitialTableOrViewAsync<P008Item>(Session, TableExistOperationType.Alter).Wait();
        var key = MyType.SaveObjects(Session, null, new P008Item { Name = "a" })[0].Key;
        var item = MyType.GetObject<P008Item>(Session, null, key);
        item.Name = "O'Neil";
        MyType.SaveObjects(Session, null, item);

        Assert.Equal("O'Neil", MyType.GetObject<P008Item>(Session, null, key).Name);
        MyType.GetDBOperator<P008Item>(Session).Update(x => x.Name, "d'Arc").Where(x => x.Key == key).Execute<int>();
        Assert.Equal("d'Arc", MyType.GetObject<P008Item>(Session, null, key).Name);
    }

    [Fact]
    public void ASortedReadOfASuffixedTableComesBackSorted()
    {
        MyType.InitialTableOrViewAsync<P008Item>(Session, TableExistOperationType.Alter).Wait();
        Session.DbService.ExecuteByTransaction(m => { }, "drop table if exists p008_item_s");
        Session.DbService.ExecuteByTransaction(m => { }, "create table p008_item_s like p008_item");
        var schema = MyType.GetType<P008Item>().GetTableSchema();
        Session.BeginTransaction("p008 suffix");
        foreach (var item in new[] { "b", "a", "c" }.Select(n => new P008Item { Name = n }))
        {
            Session.Insert(null, schema, "_s", item.ToPVCollection(), item.Key);
        }
        Session.CommitTransaction();

        var read = MyType.GetType<P008Item>().GetObjects(Session, null, p => p.StockQty >= 0, p => p.Name, SortType.ASC, "_s");
        Assert.Equal(new[] { "a", "b", "c" }, read.Select(p => p.Name));
    }
}
