/*
 * Enumerates output formats; MappingPropertyFormat treats all decimal, currency and percentage
 * kinds alike, and Ymd like Mdy.
 */
namespace Torlador.Melbetro.Office.Excel.Expressions
{
    public enum FormatType
    {
        String,
        Int = 10,
        Decimal = 20,
        Usd = 30,
        Gbp = 32,
        Cny = 40,
        Percentage = 50,
        Ymd = 60,
        Mdy = 70,
        Eur = 80,
        Mxn = 90
    }
}
