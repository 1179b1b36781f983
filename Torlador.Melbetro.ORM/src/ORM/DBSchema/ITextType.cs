/*
 * Text data type with a length; unlike the other type interfaces, it does not extend IDataType.
 */
namespace Torlador.Melbetro.ORM.DBSchema;

public interface ITextType
{
    /// <summary>
    /// 长度仅针对Nvarchar的长文本，Varchar和Char类型和此无关
    /// </summary>
    int Length { get; }
}
