namespace Torlador.Melbetro.SAAS.Extensions;

/// <summary>
/// 货币符号
/// </summary>
public static class CurrencyExtensions
{
    /* 符号 │ Unicode │ 货币名称 ――――――┼――――────┼――――――
      $ │ U+0024 │ 美元符 Dollar Sign
      ¥ │ U+00A5 │ 日元符 Yen Sign
      £ │ U+00A3 │ 英磅符 Pound Sign
      € │ U+20AC │ 欧元符 Euro Sign*/

    public static string DisplayCurrency(this CurrencyCode currencyCode)
    {
        // Only USD has a symbol; every other code returns an empty string.
        switch (currencyCode)
        {
            case CurrencyCode.USD:
                return "$";
        }
        return "";
    }
}
