using Torlador.Melbetro.Office.Excel.Expressions;
using System;
using System.Collections.Generic;

namespace Torlador.Melbetro.Excel
{
    /// <summary>
    /// Base for the readers that map cells to objects by matching lower-cased column titles.
    /// </summary>
    public abstract class BaseReader
    {
        protected void ProcessValue<T>(string value, IMappingProperty<T> propertyMapping, T t)
        {
            // An empty value takes the default value when one is set; otherwise it returns here
            // whichever way AllowEmpty is set.
            if (string.IsNullOrEmpty(value) && propertyMapping.DefaultValue != null)
            {
                value = $"{propertyMapping.DefaultValue}";
            }
            if (string.IsNullOrEmpty(value) && !propertyMapping.AllowEmpty)
            {
                return;
            }
            if (string.IsNullOrEmpty(value) && propertyMapping.AllowEmpty)
            {
                return;
            }
            propertyMapping.SetValue(t, value);
        }

        /// <summary>
        /// Any exception from conversion or SetValue becomes false so one bad cell marks the row
        /// failed instead of aborting the read; with IgnoreException the value is left empty instead.
        /// </summary>
        protected bool TryProcessValue<T>(string value, IMappingProperty<T> propertyMapping, T t)
        {
            try
            {
                ProcessValue<T>(value, propertyMapping, t);
                return true;
            }
            catch
            {
                return propertyMapping.IgnoreException;
            }
        }

        protected Dictionary<int, IMappingProperty<T>> BuildMappingHeader<T>(MappingProperties<T> mappingProperties, Func<Dictionary<int, string>> getTitles)
        {
            Dictionary<int, IMappingProperty<T>> keyValuePairs = new();
            // A null title source gives an empty mapping, so no column is read.
            if (getTitles == null) return keyValuePairs;
            var titles = getTitles();
            return BuildMappingHeader(mappingProperties, titles);
        }

        protected Dictionary<int, IMappingProperty<T>> BuildMappingHeader<T>(MappingProperties<T> mappingProperties, Dictionary<int, string> titles)
        {
            Dictionary<int, IMappingProperty<T>> keyValuePairs = new();
            // Titles with no matching property are skipped; the result maps column index to
            // property.
            foreach (var index in titles)
            {
                var mapping = mappingProperties.GetFromTitle(index.Value);
                if (mapping != null)
                {
                    // Add throws if the same index appears twice, which a dictionary input cannot
                    // produce.
                    keyValuePairs.Add(index.Key, mapping);
                }
            }
            return keyValuePairs;
        }
    }
}
