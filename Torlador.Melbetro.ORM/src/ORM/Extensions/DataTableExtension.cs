using System.Data;
using System.Reflection;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.DBSchema;

namespace Torlador.Melbetro.ORM.Extensions;

public static class DataTableExtension
{
    /// <summary>
    /// Looks up the table schema from T's metadata and passes it to the schema overload.
    /// </summary>
    public static DataTable RestoreColumnName<T>(this DataTable dt) where T : IOperation, new()
    {
        var schema = MyType.GetType<T>().GetTableSchema();
        return dt.RestoreColumnName(schema);
    }

    public static DataTable RestoreColumnName(this DataTable dt, TableSchema schema)
    {
        // A null table is returned as is. Otherwise the same instance is changed in place and
        // returned.
        if (dt == null) return dt;
        // BeginLoadData suspends notifications, index upkeep and constraints while the columns
        // change, and EndLoadData at the end turns them back on.
        dt.BeginLoadData();
        for (int i = 0; i < dt.Columns.Count; i++)
        {
            var dataColumn = dt.Columns[i];
            // A column with no matching schema entry keeps its name. A matched column is renamed
            // to the field's ColumnAlias, so later lookups by alias find it.
            var field = schema.GetColumn(dataColumn.ColumnName);
            
            if (field != null)
            {
                dataColumn.ColumnName = field.ColumnAlias;
            }
        }
        
        //根据公式字段计算
        var redundanceFields = schema.Columns.Where(p => p.IsRedundance).ToArray();
        foreach (var tableField in redundanceFields)
        {
            // Only redundancy fields that are RedundancePropertyAttribute instances are handled
            // here. If such a field has no FormatString, it is marked NotExists and no column is
            // added.
            if (tableField is RedundancePropertyAttribute p)
            {
                if (p == null || string.IsNullOrEmpty(p.FormatString))
                {
                    tableField.ColumnExist = ColumnExistState.NotExists;
                }
                else
                {
                    //添加新列
                    try
                    {
                        // The FormatString becomes a DataColumn.Expression, so ADO.NET computes
                        // the value for each row from the other columns. An invalid expression or
                        // a duplicate name throws on Add, and the error is reported with S1402
                        // instead of being passed on.
                        var logic = new DataColumn
                        {
                            ColumnName = p.ColumnAlias,
                            Expression = p.FormatString
                        };
                        dt.Columns.Add(logic);
                    }
                    catch (System.Exception ex)
                    {
                        new ExceptionHook<MetaCodes>(MetaCodes.S1402, tableField.TableName, tableField.ColumnName, p.FormatString, ex.Message).Submit(exceptionType: OperationType.CommitAndError);
                    }
                    // Existence is judged by whether a column with the alias is present after the
                    // attempt. A failed Add is therefore also reported as S1401, unless a column
                    // of that name was already there.
                    tableField.ColumnExist = dt.Columns.Contains(tableField.ColumnAlias) ? ColumnExistState.Exists : ColumnExistState.NotExists;
                    if (tableField.ColumnExist == ColumnExistState.NotExists)
                    {
                        new ExceptionHook<MetaCodes>(MetaCodes.S1401, tableField.TableName, tableField.ColumnName).Submit(exceptionType: OperationType.CommitAndError);
                    }
                }
            }
        }
        dt.EndLoadData();
        return dt;
    }

    /// <summary>
    /// ObjectBuilder fills a new T from each row. exist selects ObjectStateType.Exist when true and
    /// New when false, and the row is kept as the object's stub. An empty table gives an empty
    /// array.
    /// </summary>
    public static T[] ToBizObjects<T>(this DataTable dt, bool exist = true) where T : IOperation, new()
    {
        var list = new List<T>();
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            DataRow row = dt.Rows[i];
            var operation = ObjectBuilder.CreateObject<T>(row);
            operation.SetState(exist ? ObjectStateType.Exist : ObjectStateType.New);
            operation.SetStub(row);
            list.Add(operation);
        }
        return list.ToArray();
    }
    
    /// <summary>
    /// Works like the generic version, but the runtime type to build is myType.Owner and the
    /// results come back as IOperation.
    /// </summary>
    public static IOperation[] ToBizObjects(this DataTable table, IMyType myType, bool exist = true)
    {
        var list = new List<IOperation>();
        for (int i = 0; i < table.Rows.Count; i++)
        {
            DataRow row = table.Rows[i];
            var operation = (IOperation)ObjectBuilder.CreateObject(myType.Owner, row);
            operation.SetState(exist ? ObjectStateType.Exist : ObjectStateType.New);
            operation.SetStub(row);
            list.Add(operation);
        }

        return list.ToArray();

    }

    /// <summary>
    /// Chooses the output fields and passes them to the overload below. Unmapped properties are
    /// reported with S1400 and skipped, and secret fields are dropped. A property is kept only if
    /// CheckPropertyViewFlag passes for propertyFlag with PropertyFlagFilter.Include.
    /// </summary>
    public static List<BizJsonObject> ToBizJsonList(this DataTable dt, IMyType mytype, NameObfuscateType obfuscateType, ViewFlag propertyFlag = ViewFlag.CanRead | ViewFlag.CanWrite)
    {
        PropertyInfo[] infos = mytype.GetAllProperties();
        List<ITableField> validFields = new List<ITableField>();
        foreach (PropertyInfo propertyInfo in infos)
        {
            var field = mytype.GetTableField(propertyInfo);
            if (field == null)
            {
                new ExceptionHook<MetaCodes>(MetaCodes.S1400, mytype.Owner.FullName, propertyInfo.Name).Submit(exceptionType: OperationType.CommitAndError);
                continue;
            }

            if (field.IsSecret) continue; 
            if (!mytype.CheckPropertyViewFlag(propertyInfo, propertyFlag, PropertyFlagFilter.Include)) continue;
            validFields.Add(field);
        }

        return dt.ToBizJsonList(mytype, obfuscateType, validFields.ToArray());
    }

      /// <summary>
    /// 将数据集转换若业务对象
    /// </summary>
    /// <param name="dt">数据集</param>
    /// <param name="mytype">业务类型</param>
    /// <param name="outFields">输出属性</param>
    /// <param name="obfuscateType">混淆类型</param>
    /// <returns></returns>
    public static List<BizJsonObject> ToBizJsonList(this DataTable dt, IMyType mytype, NameObfuscateType obfuscateType, params ITableField[] outFields)
    {
        // This pass walks every property of the type, not only outFields, to add or check columns
        // and to set ColumnExist. Only outFields are written to the JSON afterwards.
        PropertyInfo[] infos = mytype.GetAllProperties();

        List<BizJsonObject> list = new List<BizJsonObject>();
        var tpl = ServicesContainer.GetService<ITextTemplateEngineService>();
        foreach (PropertyInfo propertyInfo in infos)
        {
            var field = mytype.GetTableField(propertyInfo);
            if (field == null)
            {
                new ExceptionHook<MetaCodes>(MetaCodes.S1400, mytype.Owner.FullName, propertyInfo.Name).Submit(exceptionType: OperationType.CommitAndError);
                continue;
            }

            if (field.IsSecret) continue; //隐私不传输
            // Encrypted fields get an extra string column named by the alias. Neither this branch
            // nor the text branch below sets ColumnExist.
            if (field.IsEncrypted)
            {
                dt.Columns.Add(new DataColumn
                {
                    ColumnName = field.ColumnAlias,
                    DataType = typeof(string)
                });
            }
            else if (field.DataType == BaseDataType.Text && !dt.Columns.Contains(field.ColumnName) && !dt.Columns.Contains(field.ColumnAlias))
            {
                dt.Columns.Add(new DataColumn
                {
                    ColumnName = field.ColumnAlias,
                    DataType = typeof(string)
                });
            }
            else
            {
                //根据公式字段计算
                if (field.IsRedundance)
                {
                    // A redundancy field without a FormatString is marked NotExists and skipped
                    // before any existence check.
                    var p = (RedundancePropertyAttribute)field;
                    if (p == null || string.IsNullOrEmpty(p.FormatString))
                    {
                        field.ColumnExist = ColumnExistState.NotExists;
                        continue;
                    }
                    //添加新列
                    try
                    {
                        // As in RestoreColumnName, the formula is added as a computed column. A
                        // failure is reported with S1402, and the check below then decides whether
                        // the field exists.
                        var logic = new DataColumn
                        {
                            ColumnName = p.ColumnAlias,
                            Expression = p.FormatString
                        };
                        dt.Columns.Add(logic);
                    }
                    catch (System.Exception ex)
                    {
                        new ExceptionHook<MetaCodes>(MetaCodes.S1402, field.TableName, field.ColumnName, p.FormatString, ex.Message).Submit(exceptionType: OperationType.CommitAndError);
                    }
                }
                // This flag is set on the shared field object, and ToBizJsonObject reads it to
                // decide whether to skip the field for every row.
                field.ColumnExist = dt.Columns.Contains(field.ColumnAlias) ? ColumnExistState.Exists : ColumnExistState.NotExists;
                if (field.ColumnExist == ColumnExistState.NotExists)
                {
                    new ExceptionHook<MetaCodes>(MetaCodes.S1401, field.TableName, field.ColumnName).Submit(exceptionType: OperationType.CommitAndError);
                }
            }
        }

        // Rows are converted only after all columns are prepared, so added and computed columns
        // have values in each row.
        foreach (DataRow dataRow in dt.Rows)
        {
            list.Add(dataRow.ToBizJsonObject(mytype, outFields, obfuscateType));
        }

        return list;
    }

    public static BizJsonObject ToBizJsonObject(this DataRow row, IMyType myType, ITableField[] outFields, NameObfuscateType obfuscateType)
    {
        BizJsonObject json = null;
        json = new BizJsonObject(myType);
        foreach (ITableField tableField in outFields)
        {
            // Fields marked NotExists are skipped, so their keys are left out of the JSON rather
            // than set to an empty value.
            if (tableField.ColumnExist == ColumnExistState.NotExists) continue;
            TableFieldAttribute field = tableField as TableFieldAttribute;//表字段，从读取的基本变量去取值，不需要再进行表字段转换
            try
            {
                switch (obfuscateType)
                {
                    case NameObfuscateType.HashCode:
                        json.Set(field.HashCode, row[tableField.ColumnAlias] == DBNull.Value ? "" : row[tableField.ColumnAlias]);
                        break;
                    case NameObfuscateType.ShortCode:
                        json.Set(field.ShortCode, row[tableField.ColumnAlias] == DBNull.Value ? "" : row[tableField.ColumnAlias]);
                        break;
                    case NameObfuscateType.IndexCode:
                        json.Set(field.IndexCode, row[tableField.ColumnAlias] == DBNull.Value ? "" : row[tableField.ColumnAlias]);
                        break;
                    case NameObfuscateType.DynamicCode:
                        json.Set(field.DynamicCode, row[tableField.ColumnAlias] == DBNull.Value ? "" : row[tableField.ColumnAlias]);
                        break;
                    case NameObfuscateType.None:
                    default:
                        json.Set(field.Owner.Name, row[tableField.ColumnAlias] == DBNull.Value ? "" : row[tableField.ColumnAlias]);
                        break;
                }
            }
            catch (ArgumentException ex)
            {
                // A missing column makes the DataRow indexer throw ArgumentException. Marking the
                // shared field NotExists makes later rows skip it instead of failing again, so
                // S3208 is reported once for that field.
                tableField.ColumnExist = ColumnExistState.NotExists;
                new ExceptionHook<MetaCodes>(MetaCodes.S3208, field.Owner.ReflectedType.FullName, field.Owner.Name, ex.ToString()).Submit(exceptionType: OperationType.CommitAndError);
            }
            catch (System.Exception ex)
            {
                // Other errors are reported with S3209 but leave the field active, so they can
                // repeat on every row.
                new ExceptionHook<MetaCodes>(MetaCodes.S3209, field.Owner.ReflectedType.FullName, field.Owner.Name, ex.ToString()).Submit(exceptionType: OperationType.CommitAndError);
            }
        }
        return json;
    }
        
    /// <summary>
    /// 将字典数据集合加载到数据表
    /// </summary>
    /// <param name="dt">数据表</param>
    /// <param name="list">数据集合</param>
    /// <returns></returns>
    public static DataTable LoadDataList(this DataTable dt, params object[] list)
    {
        // A null list leaves the table unchanged. Items that are not IDictionary<string, object>
        // are ignored.
        if (list != null)
        {
            foreach (object o in list)
            {
                if (o is IDictionary<string, object>)
                {
                    IDictionary<string, object> kv = (IDictionary<string, object>)o;
                    var dr = dt.NewRow();
                    foreach (var key in kv.Keys)
                    {
                        // An unknown key adds a new column on the spot. Columns.Add(string)
                        // creates it as a string column, and rows already in the table hold DBNull
                        // in it.
                        if (!dt.Columns.Contains(key))
                        {
                            dt.Columns.Add(key);
                        }
                        dr[key] = kv[key];
                    }

                    // Each dictionary becomes one new row, and any column whose key the dictionary
                    // lacks stays DBNull.
                    dt.Rows.Add(dr);
                }
            }
        }

        return dt;
    }
}
