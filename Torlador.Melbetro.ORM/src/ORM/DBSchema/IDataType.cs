using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.ORM.DBSchema;

public interface IDataType
{
    /// <summary>
    /// 使用BaseDataType来标识数据类型
    /// 对数据库而言，实际上就是数据库里的定义，但是对于多数类型
    /// DataType的语义在各个数据库里是相同的，至少在解析来源方
    /// 和目标方式相同的。
    /// 对于少数类型比如日期和时间，解析来源方和目标方是相同的，
    /// 但是数据库之间的差异有时较大，需要在ConvertNativeTypeStringToCustomerDataType
    /// 方法中屏蔽差异，使其一致
    /// </summary>
    BaseDataType DataType { get; }
}
