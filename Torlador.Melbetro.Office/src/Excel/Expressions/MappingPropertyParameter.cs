/*
 * Fluent builder describing one column mapping; MappingProperties.Register copies it into a
 * MappingProperty. Create starts with AllowEmpty true, and each With method sets one field and
 * returns the same instance. The title is resolved lazily from an explicit value, the property's
 * DisplayName attribute or the property name, and the resolved fallback is cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Office.Excel.Expressions
{
    using Exception = System.Exception;
    //////////////////////////////////////////////////
    /// Excel方法参数构造封装
    //////////////////////////////////////////////////
    public class MappingPropertyParameter<T>
    {
        /// <summary>
        /// Explicit title; null or empty lets Title fall back to the property.
        /// </summary>
        private string? _title;

        private MappingPropertyParameter() { }
        
        public Func<string, object>? SetValueFunc { get; private set; }
        
        public Func<T, object>? GetValueFunc { get; private set; }
        
        public List<Func<object, object>>? GetValueFuncs { get; private set; }
        
        public object? DefaultValue { get; private set; }
        
        public bool AllowEmpty { get; private set; }
        
        public bool IgnoreException { get; private set; }
        
        public FormatType? FormatType { get; private set; }
        
        public string Title
        {
            get
            {
                // The fallback is stored in _title, so later reads skip reflection. For example, a
                // property marked DisplayName("Amount") yields "Amount", and an unmarked one
                // yields its name.
                if (string.IsNullOrEmpty(_title) && Property != null)
                {
                    var displayNameAttribute = Property.GetCustomAttribute<System.ComponentModel.DisplayNameAttribute>();
                    if (displayNameAttribute != null)
                        _title = displayNameAttribute.DisplayName;
                    else
                        _title = Property.Name;
                }
                // Throws when neither WithTitle nor a property supplied a title. MappingProperty's
                // constructor reads Title, so Register fails at that point.
                if (string.IsNullOrEmpty(_title))
                {
                    throw new Exception("Title can't be String.Empty");
                }
                
                return _title;
            }
        }
        
        /// <summary>
        /// Stays null until a WithPropertyInfo overload runs.
        /// </summary>
        public PropertyInfo Property { get; private set; }
        
        /// <summary>
        /// EXCEL映射属性构造函数参数
        /// </summary>
        public static MappingPropertyParameter<T> Create() => new MappingPropertyParameter<T> { AllowEmpty = true };
        
        /// <summary>
        /// 映射属性
        /// </summary>
        public MappingPropertyParameter<T> WithPropertyInfo(Expression<Func<T, object>> propertyExpression)
        {
            var property = ReflectHelper<T>.GetProperty(propertyExpression);
            Property = property;
            // The getter is compiled only when none is set, so an earlier WithGetValueFunc is
            // kept. A later WithGetValueFunc replaces the compiled getter.
            if (GetValueFunc == null)
            {
                GetValueFunc = propertyExpression.Compile();
            }
            
            return this;
        }
        
        /// <summary>
        /// 映射属性
        /// </summary>
        public MappingPropertyParameter<T> WithPropertyInfo(PropertyInfo property)
        {
            // This overload sets no getter, so GetValue falls back to reflection unless
            // WithGetValueFunc is also called.
            Property = property;
            return this;
        }

        /// <summary>
        /// 说明标题
        /// </summary>
        public MappingPropertyParameter<T> WithTitle(string? title)
        {
            // Passing null or empty makes Title fall back again to the property's DisplayName or
            // name.
            _title = title;
            return this;
        }
        
        /// <summary>
        /// 设定格式方法
        /// </summary>
        public MappingPropertyParameter<T> WithSetValueFunc(Func<string, object> setValueFunc)
        {
            // Called by SetValue with the raw cell text; the result is turned back into a string
            // and parsed by the property type's converter.
            SetValueFunc = setValueFunc;
            return this;
        }
        
        public MappingPropertyParameter<T> WithFormatType(FormatType formatType)
        {
            // Makes GetValue format by this kind instead of by the property's type.
            FormatType = formatType;
            return this;
        }
        
        /// <summary>
        /// 获取格式化值方法
        /// </summary>
        /// <param name="getValueFunc">转化方法</param>
        /// <param name="getValueFuncs">转化方法列表</param>
        public MappingPropertyParameter<T> WithGetValueFunc(Func<T, object> getValueFunc, params Func<object, object>[] getValueFuncs)
        {
            // Replaces any earlier getter and transform list. With no extra arguments the list is
            // empty and no transform runs.
            GetValueFunc = getValueFunc;
            GetValueFuncs = getValueFuncs.ToList();
            return this;
        }

        /// <summary>
        /// 默认值
        /// </summary>
        public MappingPropertyParameter<T> WithDefaultValue(object defaultValue)
        {
            DefaultValue = defaultValue;
            return this;
        }
        
        /// <summary>
        /// 如果值为空时，清空导入的值
        /// </summary>
        public MappingPropertyParameter<T> WithAllowEmpty(bool allowEmpty)
        {
            // During output by FormatType, true turns numeric zero into null, leaving the cell
            // blank.
            AllowEmpty = allowEmpty;
            return this;
        }
        
        /// <summary>
        /// 发生异常时，忽略异常,导入的值清空
        /// </summary>
        public MappingPropertyParameter<T> WithIgnoreException(bool ignoreException)
        {
            IgnoreException = ignoreException;
            return this;
        }
    }
}
