using System;
using System.Data;
using System.Linq;
using Tests.P013;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.Cache;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.ORM.Extensions;
using Xunit;

namespace Tests.P008;

[Table("P008测试", "p008_item")]
public class P008Item : BizObjectBase
{
    [StringType("name", "名称", 1, 50)]
    public string Name { get; set; }

    [IntegerType("", "库存", 2, 10, 0)]
    public int StockQty { get; set; }

    [NumericType("price", "价格", 3, 10, 2, 0)]
    public decimal Price { get; set; }
}

public enum P008Size : long
{
    Large = 1,
}

/// <summary>the column name of Number is the alias of Code</summary>
[Table("P008别名", "p008_alias")]
public class P008Alias : BizObjectBase
{
    [StringType("title", "标题", 1, 50)]
    public string Code { get; set; }

    [StringType("code", "编号", 2, 50)]
    public string Number { get; set; }
}

/// <summary>a blob column named apart from its property</summary>
[Table("P008备注", "p008_memo")]
public class P008Memo : BizObjectBase
{
    [TextType("memo", "备注", 1)]
    public string Note { get; set; }
}

/// <summary>a business service over the given session</summary>
public class P008ItemService : BizBaseService
{
    private readonly IDBSession _session;

    public P008ItemService(IDBSession session) : base(false) => _session = session;

    protected override IDBSession DbSession => _session;

    public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

    public override IMonitorInfo GetMonitorInfo() => null;

    public P008Item Save(P008Item item) => SaveObject(null, item);
}

[Collection(P013App.Name)]
public class OrmTests
{
    /// <summary>
    /// The MyType cache channel and service, as the web application registers them.
    /// </summary>
    private static IMyType<P008Item> ItemType()
    {
        var hub = ServicesContainer.GetService<ICacheChannelHubService>();
        if (hub.GetCacheChannel("FOR_MYTYPE") == null)
        {
            hub.AddCacheChannel("FOR_MYTYPE", MyTypeCacheService.DefaultProvider, "MyType缓存通道");
            ServicesContainer.AddServices(new MyTypeCacheService("FOR_MYTYPE"));
        }
        return MyType.GetType<P008Item>();
    }

    [Fact]
    public void AModelsAttributesBecomeItsTableSchema()
    {
        var schema = ItemType().GetTableSchema();

        Assert.Equal("p008_item", schema.Table.Name);
        Assert.Equal("id", schema.Table.IdColumn);
        Assert.Equal("key", schema.KeyField.ColumnName);
        var name = schema.Columns.Single(c => c.ColumnAlias == "Name");
        Assert.Equal(("name", BaseDataType.String, 50), (name.ColumnName, name.DataType, name.Length));
        // a column with no name of its own is named after its property
        var qty = schema.Columns.Single(c => c.ColumnAlias == "StockQty");
        Assert.Equal(("stock_qty", BaseDataType.Int), (qty.ColumnName, qty.DataType));
        Assert.Equal(BaseDataType.Numeric, schema.Columns.Single(c => c.ColumnAlias == "Price").DataType);
        // the columns BizObjectBase brings
        Assert.Contains(schema.Columns, c => c.ColumnName == "create_time" && c.DataType == BaseDataType.DateTime);
    }

    [Fact]
    public void AColumnNamedLikeAnotherPropertyStaysInTheSchema()
    {
        ItemType();
        var schema = MyType.GetType<P008Alias>().GetTableSchema();

        Assert.Equal(new[] { "title", "code" }, schema.Columns.Where(c => c.ColumnIndex > 0 && c.ColumnIndex < 100).Select(c => c.ColumnName));
    }

    [Fact]
    public void ALambdaBecomesAWhereConditionOnTheMappedColumns()
    {
        var where = (ConditionExpression)ItemType().GetWhere(p => p.StockQty >= 2 && p.Name == "a'b");

        Assert.Equal(LogicType.AND, where.Op.Logic);
        var left = (ConditionExpression)where.Left;
        Assert.Equal(ConditionType.Field, left.Left.Type);
        Assert.Equal("stock_qty", ((ITableField)left.Left.GetObject()).ColumnName);
        Assert.Equal(OperatorType.GreaterThanOrEqual, left.Op.Operator);
        Assert.Equal((ConditionType.Value, (object)2), (left.Right.Type, left.Right.GetObject()));
        var right = (ConditionExpression)where.Right;
        Assert.Equal("name", ((ITableField)right.Left.GetObject()).ColumnName);
        Assert.True(right.Op.Operator is OperatorType.Equal or OperatorType.Equals);
        Assert.Equal("a'b", right.Right.GetObject());

        // a negated pattern or set test selects the rows that fail it
        where = (ConditionExpression)ItemType().GetWhere(p => p.StockQty >= 2 && !p.Name.Contains("x"));
        Assert.Equal(OperatorType.NotLike, ((ConditionExpression)where.Right).Op.Operator);
        var names = new System.Collections.Generic.List<string> { "a", "b" };
        where = (ConditionExpression)ItemType().GetWhere(p => p.StockQty >= 2 && !names.Contains(p.Name));
        Assert.Equal(OperatorType.NotIn, ((ConditionExpression)where.Right).Op.Operator);
        where = (ConditionExpression)ItemType().GetWhere(p => p.Name == "a" && !(p.StockQty > 2));
        Assert.Equal(OperatorType.LessThanOrEqual, ((ConditionExpression)where.Right).Op.Operator);
    }

    [Fact]
    public void ARestoredTableWithABlobColumnBecomesBizJson()
    {
        ItemType();
        var type = MyType.GetType<P008Memo>();
        var table = new DataTable();
        table.Columns.Add("memo", typeof(string));
        table.Rows.Add("text");

        var rows = table.RestoreColumnName(type.GetTableSchema()).ToBizJsonList(type, NameObfuscateType.None, type.GetTableField("Note"));

        Assert.Single(rows);
    }

    [Fact]
    public void AMyTypeWithoutOwnerHasNoOwnerUntilOneIsSet()
    {
        var type = (MyType<P008Item>)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(MyType<P008Item>));

        Assert.Null(type.Owner);
        type.SetOwner(typeof(P008Item));
        Assert.Equal(typeof(P008Item), type.Owner);
    }

    [Fact]
    public void ACacheRecordThatCannotBeReadIsNoSuccess()
    {
        var record = new DBMemoryCacheObject("p008-number");
        record.SetData(5);
        Assert.True(record.TryGetData<int>(out var number));
        Assert.Equal(5, number);

        record.DataStream = "not a serialized value";
        Assert.False(record.TryGetData<int>(out _));
    }

    [Fact]
    public void AFailedCommitRaisesWhereTheServiceSaysThrow()
    {
        // a mistyped port: the database service fails while it runs the queued commands
        var session = new DefaultDBSession(new Torlador.Melbetro.DBServices.MySqlService("127.0.0.1", "33o6", "backend", "backend", "backend", null, Torlador.Melbetro.Exception.OperationType.Throw));
        session.BeginTransaction("p008 commit");
        session.Delete(null, ItemType().GetTableSchema(), "p008-none");

        Assert.ThrowsAny<Exception>(() => session.CommitTransaction());

        // a business service's save that fails gives no object back
        Assert.Null(new P008ItemService(session).Save(new P008Item { Name = "p008" }));
    }

    [Fact]
    public void AValueThatCannotBeStoredFailsTheUpdate()
    {
        var session = new DefaultDBSession(new Torlador.Melbetro.DBServices.MySqlService("127.0.0.1", "3306", "backend", "backend", "backend", null, Torlador.Melbetro.Exception.OperationType.Throw));
        var values = new PropertyValueCollection(ItemType()) { { "StockQty", P008Size.Large } };
        session.BeginTransaction("p008 update");

        // the enum cannot become the column's int, so nothing is written
        Assert.ThrowsAny<Exception>(() => session.Update(null, ItemType().GetTableSchema(), values, "p008-none"));
        session.CancelTransaction();
    }

    [Fact]
    public void AControlAttributeMakesAValidCall()
    {
        Assert.DoesNotContain(",,", new ColumnViewFNButtonAttribute("'编辑'", "alert(1)").Code);
        Assert.DoesNotContain(",,", new ColumnViewFNLabelAttribute("'<b>标签</b>'").Code);
        // the enum is named by a string, as the format-string form names it
        Assert.Equal("Torlador.enumText('System.DayOfWeek',row.day)", new ColumnViewFNEnumAttribute("row.day", typeof(DayOfWeek)).Code);
        Assert.StartsWith("Torlador.formatTimestamp(row.time,'yyyy-MM-dd HH:mm:ss fff'", new ColumnViewFNTimestampAttribute("row.time").Code);
    }
}
