using System;
using Torlador.Melbetro.Core;
using Xunit;

namespace Tests.P013;

public class ConditionTests
{
    public class Person
    {
        public string Name { get; set; }
        public int Age { get; set; }
        public int? Score { get; set; }
    }

    [Fact]
    public void ConditionExpressionsGiveTheirSqlView()
    {
        Assert.Equal("age > (18)", new ConditionExpression("age", OperatorType.GreaterThan, 18).ToSqlView());
        Assert.Equal("id in (1,2,3)", new ConditionExpression("id", OperatorType.In, new[] { 1, 2, 3 }).ToSqlView());
    }

    [Fact]
    public void ANullValueTurnsEqualityIntoNullChecksAndIsRefusedOtherwise()
    {
        Assert.Equal(OperatorType.IsNull, new ConditionExpression("a", OperatorType.Equals, null).Op.Operator);
        Assert.Equal(OperatorType.IsNotNull, new ConditionExpression("a", OperatorType.NotEquals, null).Op.Operator);
        Assert.Throws<Exception>(() => new ConditionExpression("a", OperatorType.GreaterThan, null));
        Assert.Throws<Exception>(() => new ConditionExpression("a", OperatorType.LessThan, new[] { 1 }));
    }

    [Fact]
    public void DynamicLambdaJoinsNamedAndWhereConditions()
    {
        var filter = new DynamicLambda<Person>()
            .Equal("Age", 30)
            .Where(p => p.Name.StartsWith("A"))
            .BuildExpression().Compile();

        Assert.True(filter(new Person { Name = "Ann", Age = 30 }));
        Assert.False(filter(new Person { Name = "Bob", Age = 30 }));
        Assert.False(filter(new Person { Name = "Ann", Age = 31 }));

        // a nullable member takes its values as constants of its own type
        var scored = new DynamicLambda<Person>().In<int?>("Score", 1, 2).BuildExpression().Compile();
        Assert.True(scored(new Person { Score = 2 }));
        Assert.False(scored(new Person()));
        Assert.True(new DynamicLambda<Person>().NotIn<int?>("Score", 1).BuildExpression().Compile()(new Person { Score = 3 }));
        Assert.True(new DynamicLambda<Person>().GreaterThan(p => p.Score, 1).BuildExpression().Compile()(new Person { Score = 3 }));
    }
}
