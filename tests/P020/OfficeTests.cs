using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ExcelPackage = OfficeOpenXml.ExcelPackage;
using Tests.P013;
using Torlador.Melbetro.Office.Excel;
using Torlador.Melbetro.Office.Excel.Expressions;
using Xunit;

namespace Tests.P020;

public class Goods
{
    [DisplayName("名称")] public string Name { get; set; }
    public decimal Price { get; set; }
    public int? Stock { get; set; }
    public DateTime Added { get; set; }
}

[Collection(P013App.Name)]
public class OfficeTests
{
    private static readonly Goods[] Items =
    {
        new() { Name = "A&B", Price = 12.5m, Stock = 3, Added = new DateTime(2024, 1, 2) },
        new() { Name = "C", Price = 0m, Stock = null, Added = new DateTime(2024, 3, 4) },
    };

    private static MappingProperties<Goods> Mapping() => MappingProperties<Goods>.CreateMapping()
        .Register(p => p.Name)
        .Register("Price", p => p.Price, FormatType.Decimal)
        .Register(MappingPropertyParameter<Goods>.Create().WithPropertyInfo(p => p.Stock).WithDefaultValue(7))
        .Register("Added", p => p.Added);

    // the cells of each object, as the mapping's expressions and formats give them
    private static object[][] Cells(MappingProperties<Goods> mapping) =>
        Items.Select(g => mapping.GetMappingProperties().Select(m => m.GetValue(g)).ToArray()).ToArray();

    private static MemoryStream Xlsx(string[] titles, params object[][] rows)
    {
        using var package = new ExcelPackage();
        var sheet = package.Workbook.Worksheets.Add("Goods");
        for (int c = 0; c < titles.Length; c++) sheet.Cells[1, c + 1].Value = titles[c];
        for (int r = 0; r < rows.Length; r++)
            for (int c = 0; c < rows[r].Length; c++) sheet.Cells[r + 2, c + 1].Value = rows[r][c];
        var stream = new MemoryStream();
        package.SaveAs(stream);
        stream.Position = 0;
        return stream;
    }

    [Fact]
    public void BuilderWritesAWorkbookFromObjects()
    {
        var mapping = Mapping();
        var table = new DataTable();
        foreach (var m in mapping.GetMappingProperties()) table.Columns.Add(m.Title, typeof(object));
        foreach (var row in Cells(mapping)) table.Rows.Add(row);

        var builder = new ExcelBuilderService();
        builder.BeginWrite();
        builder.AddSheet(table, "商品", "goods",
            new ExcelColumn { ColumnName = "名称" },
            new ExcelColumn { ColumnName = "Price", Title = "价格", DataType = ExcelDataType.Number, Width = 60 },
            new ExcelColumn { ColumnName = "Added", DataType = ExcelDataType.Date },
            new ExcelColumn { ColumnName = "Missing" });
        builder.EndWrite();
        var file = Path.GetTempFileName();
        builder.Save(file);

        XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
        var sheet = XDocument.Load(file).Root.Element(ss + "Worksheet");
        Assert.Equal("goods", (string)sheet.Attribute(ss + "Name"));
        var rows = sheet.Descendants(ss + "Row").Select(r => r.Elements(ss + "Cell").ToList()).ToList();
        Assert.Equal(new[] { "商品" }, rows[0].Select(c => c.Value));
        Assert.Equal(new[] { "名称", "价格", "Added", "Missing" }, rows[1].Select(c => c.Value));
        Assert.Equal(new[] { "A&B", "12.5", Items[0].Added.ToString("d"), "" }, rows[2].Select(c => c.Value));
        Assert.Equal(new[] { null, "Number", "Date", null }, rows[2].Select(c => (string)c.Attribute(ss + "StyleID")));
        Assert.Equal("", rows[3][1].Value); // 0 with AllowEmpty is left blank
        Assert.Equal("60", (string)sheet.Descendants(ss + "Column").Single().Attribute(ss + "Width"));
    }

    [Fact]
    public void ReaderReadsTheSheetBackIntoObjects()
    {
        var mapping = Mapping();
        using var reader = new ExcelReader<Goods>(Xlsx(new[] { "名称", "PRICE ", "Stock", "Added" }, Cells(mapping)));
        var goods = reader.Read(mapping);

        Assert.Empty(reader.ErrorMessageList);
        Assert.Equal(new[] { "A&B", "C" }, goods.Select(g => g.Name));
        Assert.Equal(new[] { 12.5m, 0m }, goods.Select(g => g.Price));
        Assert.Equal(new int?[] { 3, 7 }, goods.Select(g => g.Stock)); // an empty cell takes the default value
        Assert.Equal(Items.Select(g => g.Added), goods.Select(g => g.Added));
    }

    [Fact]
    public void ReaderReadsNothingFromAnEmptySheet()
    {
        using var reader = new ExcelReader<Goods>(Xlsx(new string[0]));
        Assert.Empty(reader.Read(Mapping()));
        Assert.Empty(reader.ErrorMessageList);
    }

    [Fact]
    public void ExcelServiceReadsATableThroughOleDbOnWindowsOnly()
    {
        if (OperatingSystem.IsWindows()) return;
        Assert.Throws<PlatformNotSupportedException>(() => new ExcelServcie().GetDataTable("goods.xls", "Sheet1"));
    }

    [Fact]
    public void WrongValuesAreReportedAndUnknownColumnsIgnored()
    {
        var mapping = Mapping().Register(MappingPropertyParameter<Goods>.Create()
            .WithTitle("Stock2").WithPropertyInfo(p => p.Stock).WithIgnoreException(true));
        using var reader = new ExcelReader<Goods>(Xlsx(new[] { "名称", "Price", "Other", "Stock2" },
            new object[] { "ok", 1.5, "x", "n/a" }, new object[] { "bad", "abc", "x", 2 }));
        var goods = reader.Read(mapping);

        var g = Assert.Single(goods);
        Assert.Equal(("ok", 1.5m, (int?)null), (g.Name, g.Price, g.Stock)); // an ignored failure leaves the value empty
        Assert.Equal("Process Value:abc to Price Type:Decimal", Assert.Single(reader.ErrorMessageList));
    }

    [Fact]
    public void CsvReaderLeavesOutARowWithAnyFailingCell()
    {
        var goods = new CsvReader<Goods>(new[] { "Price,名称", "abc,bad\r", "2,good" }).Read(Mapping(), ',');
        Assert.Equal(new[] { "good" }, goods.Select(g => g.Name));
    }

    [Fact]
    public void CsvReaderReadsTheSameRowsAgainWithASkip()
    {
        var reader = new CsvReader<Goods>(new[] { "goods", "名称", "a", "b" });
        Assert.Equal(new[] { "a", "b" }, reader.Read(Mapping(), 1, ',').Select(g => g.Name));
        Assert.Equal(new[] { "a", "b" }, reader.Read(Mapping(), 1, ',').Select(g => g.Name));
    }
}
