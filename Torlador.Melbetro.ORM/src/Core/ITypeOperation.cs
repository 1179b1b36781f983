/*
 * Exposes reflection-based metadata for a mapped entity type: its owner and base Type, the id, key
 * and title properties, and its table name, caption, ITable and TableSchema. Properties can be
 * found by column name, property name, a generic name or an ITableField, and filtered by ViewFlag,
 * so CLR members and table fields can be mapped in both directions.
 */
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.DBSchema;
using System;
using System.Reflection;
namespace Torlador.Melbetro.Core
{
    public interface ITypeOperation  : IObject, IXmlNode
    {
        string Code { get; }
        Type Owner { get; }
        Type BaseType { get; }
        bool IsAbstract { get; }
        PropertyInfo IdProperty { get; set; }
        PropertyInfo KeyProperty { get; set; }
        PropertyInfo TitleProperty { get; set; }
        string GetTableCaption();
        string GetTableName();
        ITable GetITable();
        TableSchema GetTableSchema(bool onlyOwner = false);
        ITableField GetTableField(string name, NameObfuscateType obfuscateType = NameObfuscateType.None);
        ITableField GetTableField(PropertyInfo p);
        IPropertyValueRule GetPropertyValueRule(PropertyInfo p);
        /// <summary>
        /// Property lookups by name ignore case unless told otherwise.
        /// </summary>
        PropertyInfo GetPropertyByColumnName(string columnName, bool ignoreCase = true);
        PropertyInfo GetPropertyByPropertyName(string propertyName, bool ignoreCase = true);
        PropertyInfo GetProperty(string name, bool ignoreCase = true);
        PropertyInfo GetProperty(ITableField field);
        /// <summary>
        /// PropertyFlagFilter defaults to Include for both the single-property check and the
        /// filtered listing.
        /// </summary>
        bool CheckPropertyViewFlag(PropertyInfo p, ViewFlag flag, PropertyFlagFilter filter = PropertyFlagFilter.Include);
        PropertyInfo[] GetAllProperties();
        PropertyInfo[] GetProperties(ViewFlag flag, PropertyFlagFilter filter = PropertyFlagFilter.Include);
        bool HasNoParametersConstructor();
    } 
}
