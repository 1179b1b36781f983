/*
 * Collects the column mappings between spreadsheet header titles and properties of T. Instances
 * come only from CreateMapping, because the constructor is private. Each Register overload wraps a
 * parameter object or a property expression in a MappingProperty and returns the same instance, so
 * calls can be chained. GetFromTitle later finds a mapping by its header text. A title that is not
 * given falls back to the property's DisplayName attribute or to its name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Office.Excel.Expressions
{
    public class MappingProperties<T>
    {
        private readonly List<IMappingProperty<T>> _mappingProperties;
        
        private MappingProperties()
        {
            _mappingProperties = new List<IMappingProperty<T>>();
        }
        
        /// <summary>
        /// Returns the internal list itself, not a copy, so callers that add or remove items change
        /// this mapping.
        /// </summary>
        public List<IMappingProperty<T>> GetMappingProperties()
        {
            return _mappingProperties;
        }
        
        public static MappingProperties<T> CreateMapping()
        {
            return new MappingProperties<T>();
        }
        
        public MappingProperties<T> Register(MappingPropertyParameter<T> mappingPropertyParameter)
        {
            _mappingProperties.Add(new MappingProperty<T>(mappingPropertyParameter));
            return this;
        }
        
        public MappingProperties<T> Register(IEnumerable<MappingPropertyParameter<T>> mappingPropertyParameters)
        {
            foreach (var mappingPropertyParameter in mappingPropertyParameters)
            {
                _mappingProperties.Add(new MappingProperty<T>(mappingPropertyParameter));
            }
            return this;
        }
        
        public MappingProperties<T> Register(Expression<Func<T, object>> propertyExpression)
        {
            var property = ReflectHelper<T>.GetProperty(propertyExpression);
            // The title comes from GetTitle: the DisplayName attribute if present, otherwise the
            // property name.
            return Register(GetTitle(property), propertyExpression);
        }
        
        public MappingProperties<T> Register(string title, Expression<Func<T, object>> propertyExpression)
        {
            var property = ReflectHelper<T>.GetProperty(propertyExpression);
            // Expression-only registrations always use AllowEmpty true, IgnoreException false,
            // default(T) as the default value and no delegates, so GetValue reads the property by
            // reflection.
            _mappingProperties.Add(new MappingProperty<T>(title, property, true, false, default(T)));
            return this;
        }
        
        public MappingProperties<T> Register(Expression<Func<T, object>> propertyExpression, FormatType formatType)
        {
            var property = ReflectHelper<T>.GetProperty(propertyExpression);
            return Register(GetTitle(property), propertyExpression, formatType);
        }
        
        public MappingProperties<T> Register(string title, Expression<Func<T, object>> propertyExpression, FormatType formatType)
        {
            var property = ReflectHelper<T>.GetProperty(propertyExpression);
            // Same as above but with a FormatType, which makes GetValue format by that type
            // instead of by the property's type.
            _mappingProperties.Add(new MappingProperty<T>(title, property, true, false, default(T), null, null, formatType));
            return this;
        }
        
        /// <summary>
        /// 获得导入的属性信息
        /// </summary>
        public IMappingProperty<T>? GetFromTitle(string title)
        {
            title = title.Trim();
            // Both sides are upper-cased, so " name " matches a mapping titled "Name". With
            // duplicate titles the first registered wins, and no match yields null. The title must
            // be non-null because Trim is called on it.
            return _mappingProperties.FirstOrDefault(p => p.Title.ToUpper() == title.ToUpper());
        }
        
        /// <summary>
        /// 获得属性数
        /// </summary>
        public int Count()
        {
            return _mappingProperties.Count;
        }

        /// <summary>
        /// Uses the same fallback as MappingPropertyParameter.Title, so both registration styles
        /// produce matching default titles.
        /// </summary>
        private string GetTitle(PropertyInfo property)
        {
            var displayNameAttribute = property.GetCustomAttribute<System.ComponentModel.DisplayNameAttribute>();
            if (displayNameAttribute != null)
                return displayNameAttribute.DisplayName;
            return property.Name;
        }
    }
}
