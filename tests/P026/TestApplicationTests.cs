using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Torlador.Melbetro;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Test;
using Torlador.Melbetro.Test.Core;
using Torlador.Melbetro.Test.Models;
using Tests.P013;
using Xunit;

namespace Tests.P026;

public interface IP026Calculator : IService
{
    int Div(int a, int b);
}

public class P026Calculator : BaseService, IP026Calculator
{
    public P026Calculator() : base(false) { }
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
    public int Div(int a, int b) => a / b;
    public override IMonitorInfo GetMonitorInfo() => null;
}

/// <summary>
/// TestApplication is an ApplicationBase like P013App's ConsoleApplication: P013App builds it with the same
/// project id (a second registration of the same id is allowed) and this P026Calculator, and it runs in the same collection.
/// </summary>
[Collection(P013App.Name)]
public class TestApplicationTests
{
    private readonly TestApplication _app;

    public TestApplicationTests(P013App fixture)
    {
        _app = TestApplication.Instance;
    }

    [Fact]
    public void AnActionRunsOverItsCasesAndEachIsComparedWithItsExpectOut()
    {
        var results = _app.CreateAction<string, int>("length", s => s.Length)
            .AddCaseData("1", "three letters", "abc", 3)
            .AddCaseData("2", "wrong expectation", "ab", 5)
            .AddCaseData(new ActionCase<string, int>("3", "null throws").SetExpectOutData(ExpectOutType.ThrowException))
            .ExecuteAll();
        Assert.Equal(new[] { true, false, true }, results.Select(r => r.Pass));
        Assert.Equal(2, results[1].ActualOut);
        Assert.IsType<NullReferenceException>(results[2].ActualOut);

        var once = _app.CreateActionNoInput("answer", () => 42).Execute();
        Assert.True(once.Pass);
        Assert.Equal(42, once.ActualOut);
    }

    [Fact]
    public async Task AServiceActionRunsOnTheRegisteredService()
    {
        var results = await _app.CreateServiceAction<IP026Calculator, int[], int>("div", (c, x) => c.Div(x[0], x[1]))
            .AddCaseData("1", "6/3", new[] { 6, 3 }, 2)
            .AddCaseData(new ActionCase<int[], int>("2", "by zero", "", new[] { 1, 0 }).SetExpectOutData(ExpectOutType.ThrowException))
            .ExecuteAllAsync();
        Assert.All(results, r => Assert.True(r.Pass));
        Assert.IsType<DivideByZeroException>(results[1].ActualOut);
    }
}
