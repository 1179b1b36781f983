using System;

namespace Torlador.Melbetro.Office.Excel.Expressions
{
    //////////////////////////////////////////////////
    /// Excel映射属性接口
    //////////////////////////////////////////////////
    public interface IMappingProperty<T>
    {
        /// <summary>
        /// Excel文件类头的标题
        /// </summary>
        string Title { get; }

        /// <summary>
        /// 设置该属性是否允许不允许为空
        /// </summary>
        bool AllowEmpty { get; }

        /// <summary>
        /// 忽略异常
        /// </summary>
        bool IgnoreException { get; }

        /// <summary>
        /// 默认值
        /// </summary>
        object? DefaultValue { get; }
        
        /// <summary>
        /// 实体属性类型
        /// </summary>
        Type? DataType { get; }
        
        /// <summary>
        /// 设置格式化类型
        /// </summary>
        FormatType? FormatType { get; }

        /// <summary>
        /// 设置值
        /// </summary>
        void SetValue(T obj, string? value);

        /// <summary>
        /// Returns the exported cell value after any custom getter chain and output formatting.
        /// </summary>
        object? GetValue(T obj);
    }
}
