/*
 * Implements one column mapping between spreadsheet text and a property of T. SetValue turns a
 * cell string into the property's value: a supplied delegate or MappingPropertyFormat cleans the
 * text, then the property type's TypeDescriptor converter parses it. GetValue reads the value
 * through a supplied getter chain or by reflection, then shapes it with MappingPropertyFormat. All
 * state is fixed at construction, either copied from a MappingPropertyParameter or passed as
 * explicit arguments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Torlador.Melbetro.Office.Excel.Expressions
{
    //////////////////////////////////////////////////
    /// Excel映射属性实现
    //////////////////////////////////////////////////
    internal sealed class MappingProperty<T> : IMappingProperty<T>
    {
        /// <summary>
        /// Source of DataType and target of reflective reads and writes; DataType treats it as
        /// possibly null.
        /// </summary>
        private readonly PropertyInfo _propertyInfo;
        
        private MappingProperty() { }
        
        /// <summary>
        /// EXCEL映射属性构造
        /// </summary>
        internal MappingProperty(MappingPropertyParameter<T> mappingPropertyParameter)
        {
            //导入是否允许为空
            AllowEmpty = mappingPropertyParameter.AllowEmpty;
            //Excel文件类头的标题
            Title = mappingPropertyParameter.Title;
            _propertyInfo = mappingPropertyParameter.Property;
            IgnoreException = mappingPropertyParameter.IgnoreException;
            DefaultValue = mappingPropertyParameter.DefaultValue;
            SetValueFunc = mappingPropertyParameter.SetValueFunc;
            GetValueFunc = mappingPropertyParameter.GetValueFunc;
            // Only this constructor carries GetValueFuncs; the other leaves them null, so chained
            // transforms apply only to parameter-built mappings.
            GetValueFuncs = mappingPropertyParameter.GetValueFuncs;
            FormatType = mappingPropertyParameter.FormatType;
        }
        
        /// <summary>
        /// EXCEL映射属性构造
        /// </summary>
        internal MappingProperty(string title, PropertyInfo propertyInfo, bool allowEmpty, bool ignoreException, object defaultValue, Func<string, object>? setValueFunc = null, Func<T, object>? getValueFunc = null, FormatType? formatType = null)
        {
            //导入是否允许为空
            AllowEmpty = allowEmpty;
            //Excel文件类头的标题
            Title = title;
            _propertyInfo = propertyInfo;
            IgnoreException = ignoreException;
            DefaultValue = defaultValue;
            SetValueFunc = setValueFunc;
            GetValueFunc = getValueFunc;
            FormatType = formatType;
        }
        
        /// <summary>
        /// Receives the raw cell text; its result is turned back into a string and parsed again by
        /// the property type's converter.
        /// </summary>
        private Func<string, object>? SetValueFunc { get; }
        
        private Func<T, object>? GetValueFunc { get; }
        
        /// <summary>
        /// Transforms applied in list order to the result of GetValueFunc.
        /// </summary>
        private List<Func<object, object>>? GetValueFuncs { get; }
        
        /// <summary>
        /// Excel文件类头的标题
        /// </summary>
        public string Title { get; private set; }
        
        /// <summary>
        /// 设置该属性是否允许不允许为空
        /// </summary>
        public bool AllowEmpty { get; }
        
        /// <summary>
        /// 忽略异常
        /// </summary>
        public bool IgnoreException { get; }
        
        /// <summary>
        /// 默认值
        /// </summary>
        public object? DefaultValue { get; }
        
        /// <summary>
        /// 实体属性
        /// </summary>
        public Type? DataType
        {
            get
            {
                if (_propertyInfo != null)
                {
                    return _propertyInfo.PropertyType;
                }
                return null;
            }
        }
        
        /// <summary>
        /// 格式化类型
        /// </summary>
        public FormatType? FormatType { get; }
        
        /// <summary>
        /// 值
        /// </summary>
        public void SetValue(T obj, string? value)
        {
            var valueStr = string.Empty;
            if (SetValueFunc != null)
            {
                // The delegate gets the raw value even when it is null, and a null result
                // interpolates to an empty string.
                valueStr = $"{SetValueFunc(value!)}";
            }
            else if (DataType != null)
            {
                // For numeric types, placeholders such as "N/A" become null here and so an empty
                // string.
                valueStr = $"{MappingPropertyFormat.InputFormat(DataType, value)}";
            }
            
            // Empty or whitespace text, including the case with neither a delegate nor a DataType,
            // sets the property to null and skips conversion.
            if (string.IsNullOrWhiteSpace(valueStr))
            {
                _propertyInfo.SetValue(obj, null, null);
                return;
            }
            // IgnoreException and DefaultValue are not consulted here, so a converter exception
            // reaches the caller. For example, "12.5" on a decimal property becomes 12.5m.
            var valueConvertResult = TypeDescriptor.GetConverter(DataType!).ConvertFromString(valueStr)!;
            _propertyInfo.SetValue(obj, valueConvertResult, null);
            return;
        }
        
        /// <summary>
        /// 获得值
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public object? GetValue(T obj)
        {
            object? value;
            if (GetValueFunc != null)
            {
                // With funcs f then g, the result is g(f(GetValueFunc(obj))); null entries in the
                // list are skipped.
                value = GetValueFunc(obj);
                if (GetValueFuncs != null)
                {
                    foreach (var item in GetValueFuncs)
                    {
                        if (item != null)
                            value = item(value);
                    }
                }
            }
            else
            {
                value = _propertyInfo.GetValue(obj, null);
            }
            
            // FormatType takes precedence. Its path can return decimal, DateTime, string or null,
            // while the DataType path always returns a string.
            if(FormatType != null)
                value = MappingPropertyFormat.OutputFormat(FormatType.Value, value, AllowEmpty);
            else if (DataType != null)
                value = MappingPropertyFormat.OutputFormat(DataType, value, AllowEmpty);
            // With neither a FormatType nor a DataType, the raw value is returned unformatted.
            return value;
        }
    }
}
