/*
 * Enumerates the kinds of cell data: string, date, number and link.
 */
namespace Torlador.Melbetro.Office.Excel
{
    public enum ExcelDataType
    {
        String,
        Date,
        Number,
        Link
    }
}
