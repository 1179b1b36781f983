using System.Linq;
using System.Threading;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Xunit;

namespace Tests.P013;

public enum P013Level
{
    [Text("低")]
    Low = 1,
    [System.ComponentModel.Description("高级别")]
    High = 4,
    [Text("第{0}级,共{1}级", LangCode.en_US)]
    Custom = 9,
}

[Collection(P013App.Name)]
public class ContainersTests
{
    [Fact]
    public void EnumsContainerListsTheItemsOfAnEnumWithTheirTexts()
    {
        EnumsContainer.InitialEnum<P013Level>();
        Assert.True(SpinWait.SpinUntil(() => EnumsContainer.GetEnumType(typeof(P013Level)) != null, 5000));

        var items = EnumsContainer.GetEnumItems<P013Level>();
        Assert.Equal(new[] { "Low", "High", "Custom" }, items.Select(p => p.Code));
        Assert.Equal(new[] { 1, 4, 9 }, items.Select(p => p.Value));
        Assert.Equal("高级别", EnumsContainer.GetEnumItem(P013Level.High).Text);
        Assert.Equal("低", P013Level.Low.GetText());
    }

    [Fact]
    public void ResultCodeTextsAreFormattedAndFallBackToChinese()
    {
        // the arguments lose their end punctuation before they fill the text
        Assert.Equal("第2级,共5级", ResultCodesContainer.FormatCodeText(P013Level.Custom, LangCode.en_US, "2,", "5。"));
        // no en_US text for High: the zh_CN text is used
        Assert.Equal("高级别", ResultCodesContainer.FormatCodeText(P013Level.High, LangCode.en_US));
        // Custom has only an en_US text, so zh_CN finds nothing
        Assert.Equal("", ResultCodesContainer.FormatCodeText(P013Level.Custom, LangCode.zh_CN));
    }
}
