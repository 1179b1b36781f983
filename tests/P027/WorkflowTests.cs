using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Tests.P009;
using Tests.P013;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.Workflow;
using Torlador.Melbetro.Workflow.Action;
using Torlador.Melbetro.Workflow.Attributes;
using Torlador.Melbetro.Workflow.Core;
using Torlador.Melbetro.Workflow.Engine;
using Torlador.Melbetro.Workflow.Model;
using Torlador.Melbetro.Workflow.Path;
using Torlador.Melbetro.Workflow.State;
using Xunit;
// 015 (Job) and 017 (Message) have a HostedApp too
using HostedApp = Torlador.Melbetro.Workflow.HostedApp;

namespace Tests.P027;

/// <summary>
/// A template of the tests: an order paid, then delivered (the end state). The states follow from
/// the order's fields (conditions); entering Paid runs an action.
/// </summary>
[WfEnumState((int)P027OrderState.Submitted, (int)P027OrderState.Delivered)]
public enum P027OrderState
{
    [WfStateCondition("PaySn", OperatorType.IsNull)]
    [WfEnumPath("支付", (int)Paid, "Pay")]
    Submitted = 0,

    [WfStateCondition("PaySn", OperatorType.IsNotNull)]
    [WfStateCondition("DeliverySn", OperatorType.IsNull)]
    [WfStateEnterAction(typeof(P027Actions), nameof(P027Actions.OnPaid))]
    [WfEnumPath("发货", (int)Delivered, "Deliver")]
    Paid = 1,

    [WfStateCondition("DeliverySn", OperatorType.IsNotNull)]
    Delivered = 2
}

[WfTemplate(typeof(P027OrderEntity))]
public class P027Order : IWfData
{
    public string Key { get; set; }
    public string PaySn { get; set; }
    public string DeliverySn { get; set; }
    public int Amount { get; set; }
}

[WfEnumStateInterpreter("P027订单", typeof(P027OrderState))]
public class P027OrderEntity : IWfEntity
{
    public P027Order Data { get; }
    public int Saved { get; private set; }
    public P027OrderEntity(P027Order data) => Data = data;
    public string Key => Data.Key;
    public string ParentId => null;
    public int State => 0;
    public string GetKey() => Key;
    public IWfData GetData() => Data;
    public void Save() => Saved++;

    // a hook of the ActionEventHandler shape: it refuses an empty pay number
    [WfEventMethod("支付"), BeforeAction(nameof(CheckPay))]
    public void Pay(string paySn) => Data.PaySn = paySn;

    public ActionInvokeReturn CheckPay(object sender, ActionEventArgs e) => new ActionInvokeReturn(e.Argument, null, !"".Equals(e.Argument["paySn"]));

    [WfEventMethod("发货"), AfterAction(nameof(Save))]
    public void Deliver(string company, string sn) => Data.DeliverySn = company + "-" + sn;

    // an action (no event) with a result, and an after-hook that succeeds with none
    [AfterAction(nameof(Done))]
    public ActionInvokeReturn Quote(int amount) => new ActionInvokeReturn(null, amount * 2);

    public ActionInvokeReturn Done() => new ActionInvokeReturn(null, null);
}

public static class P027Actions
{
    public static readonly List<string> Entered = new List<string>();

    public static ActionInvokeReturn OnPaid(object sender, ActionEventArgs e)
    {
        Entered.Add(((IWfState)sender).Code + ":" + e.Entity.Key);
        return new ActionInvokeReturn(e.Argument, null);
    }
}

/// <summary>The remote template source (023 SAAS in the program), here two templates of the test.</summary>
public class P027AdapterService : BaseService, IWorkflowHostAdapterService
{
    public P027AdapterService() : base(false) { }
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;
    public override IMonitorInfo GetMonitorInfo() => null;
    public Task<string[]> GetAllTemplatesAsync() => Task.FromResult(new[] { "p027-remote-a", "p027-remote-b" });
    public Task<IWfTemplateInfo> GetTemplateInfoAsync(string templateKey) => Task.FromResult<IWfTemplateInfo>(new P027TemplateInfo { Key = templateKey, Name = templateKey });
}

public class P027TemplateInfo : IWfTemplateInfo
{
    public string Key { get; set; }
    public string Name { get; set; }
    public IWfState[] States { get; set; } = new IWfState[0];
    public IWfPath[] Paths => new IWfPath[0];
    public IWfAction[] Actions => new IWfAction[0];
    public IWfEvent[] Events => new IWfEvent[0];
}

/// <summary>
/// The engine runs in the start program (Server), whose Workflow plug-in registers the DB state
/// logger the engines' lifecycle steps need.
/// </summary>
[Collection(P013App.Name)]
public class WorkflowTests : IClassFixture<P009Server>
{
    private static P027OrderEntity NewOrder() => new P027OrderEntity(new P027Order { Key = Guid.NewGuid().ToString() });

    [Fact]
    public void EventsMoveTheOrderThroughItsStatesUntilTheEndStateEndsTheEngine()
    {
        HostedApp.LoadLocalTemplate<P027Order>();
        var order = new P027OrderEntity(new P027Order { Key = "T-" + Guid.NewGuid() });   // a key with capitals
        var dispatcher = HostedApp.LoadEntity(order);
        Assert.Equal("Submitted", dispatcher.State.Code);
        Assert.False(dispatcher.InvokeEvent("Pay", new KeyValuePair<string, object>("paySn", "P1")).Success);

        dispatcher.Start();
        dispatcher.InvokeEvent("Pay", new KeyValuePair<string, object>("paySn", ""));
        Assert.Equal("Submitted", dispatcher.State.Code);
        Assert.True(dispatcher.InvokeEvent("Pay", new KeyValuePair<string, object>("paySn", "P1")).Success);
        Assert.Equal("Paid", dispatcher.State.Code);
        Assert.Contains("Paid:" + order.Key, P027Actions.Entered);
        Assert.Equal("Started", dispatcher.EngineState.Code);

        dispatcher.InvokeEvent("Deliver", new KeyValuePair<string, object>("company", "SF"), new KeyValuePair<string, object>("sn", "9"));
        Assert.Equal("SF-9", order.Data.DeliverySn);
        Assert.Equal("Delivered", dispatcher.State.Code);
        Assert.Equal("End", dispatcher.EngineState.Code);
        Assert.True(order.Saved > 0);
        Assert.Null(HostedApp.GetEngine(order.Key));
        // the ended engine let its entity go: the order can be loaded again
        Assert.Equal("Delivered", HostedApp.LoadEntity(order).State.Code);
    }

    [Fact]
    public void ASecondLoadOfAnEntityKeyInOtherCaseIsRefusedWithoutKeepingItsEngine()
    {
        HostedApp.LoadLocalTemplate<P027Order>();
        var order = new P027OrderEntity(new P027Order { Key = "T-" + Guid.NewGuid() });
        var lower = new P027OrderEntity(new P027Order { Key = order.Key.ToLower() });
        HostedApp.LoadEntity(order);

        Assert.ThrowsAny<Exception>(() => HostedApp.LoadEntity(lower));
        Assert.Null(HostedApp.GetEngine(lower.Key));
    }

    [Fact]
    public void ThePluginLogsTheEngineLifecycleToWfStateLog()
    {
        HostedApp.LoadLocalTemplate<P027Order>();
        var dispatcher = HostedApp.LoadEntity(NewOrder());
        dispatcher.Start();

        var key = dispatcher.WfSelfEntity.Key;
        var logs = MyType.GetObjects<WfStateLogModel>(Config.GetConfig().DbSession, null, p => p.EntityId == key);
        Assert.Contains(logs, p => p.Type == StateLogType.Enter && p.Code == "Started");
        Assert.Contains(logs, p => p.Type == StateLogType.Exit && p.Code == "Loaded");
    }

    [Fact]
    public async Task StartAsyncRegistersTheAdapterAndLoadsEveryTemplateItLists()
    {
        var adapter = new P027AdapterService();
        await HostedApp.Instance.StartAsync(adapter, CancellationToken.None);

        Assert.True(HostedApp.Instance.IsStarted);
        Assert.Same(adapter, ServicesContainer.GetService<IWorkflowHostAdapterService>());
        // loaded: a second load of the same key is refused
        Assert.Throws<ArgumentException>(() => HostedApp.LoadTemplate(new P027TemplateInfo { Key = "p027-remote-b", Name = "b" }));
    }

    [Fact]
    public void AnEventThatThrowsLeavesTheEngineReadyForTheNextEvent()
    {
        HostedApp.LoadLocalTemplate<P027Order>();
        var dispatcher = HostedApp.LoadEntity(NewOrder());
        dispatcher.Start();
        Assert.ThrowsAny<Exception>(() => dispatcher.InvokeEvent("Pay", new KeyValuePair<string, object>("paySn", 5)));

        Assert.True(dispatcher.InvokeEvent("Pay", new KeyValuePair<string, object>("paySn", "P1")).Success);
        Assert.Equal("Paid", dispatcher.State.Code);
    }

    [Fact]
    public void AnActionReturnsItsHandlersResultWhetherBuiltFromAMethodOrANamedHandler()
    {
        var amount = new KeyValuePair<string, object>("amount", 21);
        Assert.Equal(42, new WfAction(typeof(P027OrderEntity).GetMethod(nameof(P027OrderEntity.Quote))).Execute(NewOrder(), amount).Data);

        var named = new WfAction("Quote", (sender, e) => new ActionInvokeReturn(e.Argument, e.Argument["amount"]));
        Assert.Equal("Quote", named.Name);
        Assert.Equal(21, named.Execute(NewOrder(), amount).Data);
    }

    [Fact]
    public void AStateFoldsTheConditionsOfAGroupAndJoinsGroupsByTheirLogic()
    {
        var order = new P027Order { PaySn = "P1" };
        var paid = new WfStateConditionAttribute("PaySn", OperatorType.IsNotNull);
        var orDelivered = new WfStateConditionAttribute(LogicType.AND, "default", LogicType.Or, "DeliverySn", OperatorType.IsNotNull, null);
        Assert.True(new WfEnumState<P027OrderState>("paid", P027OrderState.Paid, paid, orDelivered).Validate(order));

        var delivered = new WfStateConditionAttribute(LogicType.AND, "delivery", "DeliverySn", OperatorType.IsNotNull);
        Assert.False(new WfEnumState<P027OrderState>("both", P027OrderState.Paid, paid, delivered).Validate(order));
        var orDeliveredGroup = new WfStateConditionAttribute(LogicType.Or, "delivery", "DeliverySn", OperatorType.IsNotNull);
        Assert.True(new WfEnumState<P027OrderState>("either", P027OrderState.Paid, paid, orDeliveredGroup).Validate(order));
    }

    [Fact]
    public void ConditionsCompareTheFieldWithTheirValue()
    {
        var order = new P027Order { PaySn = "P1", Amount = 20 };
        Assert.True(new WfStateConditionAttribute("PaySn", OperatorType.Equal, "P1").Validate(order));
        Assert.False(new WfStateConditionAttribute("PaySn", OperatorType.NotEqual, "P1").Validate(order));
        Assert.True(new WfStateConditionAttribute("Amount", OperatorType.GreaterThan, 10).Validate(order));
        Assert.False(new WfStateConditionAttribute("Amount", OperatorType.LessThan, 10).Validate(order));
        Assert.True(new WfStateConditionAttribute("Amount", OperatorType.In, 10, 20).Validate(order));
    }
}
