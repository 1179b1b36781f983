/*
 * Builds instances of model types without per-call reflection. For each type it emits two IL
 * dynamic methods, one reading values from a DataRow and one from an IObjectBuilderDataSource, and
 * caches both delegates in a static dictionary keyed by the type's TypeGuid string. The static
 * CreateObject overloads find the type, get or create its builder through CreateBuilder and call
 * the matching Build. Each generated method runs the public parameterless constructor. Then, for
 * every writable property mapped to a usable table field, it skips values the source reports as
 * null and passes the rest to the target's SetPropertyValue(string, object). A failure on one
 * property is caught and written to the console, and loading continues with the next property.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.DBSchema;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Reflection;
using System.Reflection.Emit;

namespace Torlador.Melbetro.ORM.ClassModel
{
    using Exception = System.Exception;
    /// <summary>
    /// 对象构建器
    /// 实现了使用反射技术动态生成对象
    /// 利用Emit动态IL生成技术
    /// </summary>
    public class ObjectBuilder
    {
        /// <summary>
        /// Keyed by TypeGuid().ToString() and shared by all threads; entries are only ever added,
        /// never removed, so each type's IL is generated at most once per winning insert.
        /// </summary>
        private static ConcurrentDictionary<string, ObjectBuilder> _cache = new ConcurrentDictionary<string, ObjectBuilder>();


        /// <summary>
        /// 从集合构造对象的方法委托
        /// </summary>
        delegate object LoadByCollection(IObjectBuilderDataSource collection);


        /// <summary>
        /// 从行数据构造对象的方法委托
        /// </summary>
        delegate object LoadByDataRow(DataRow record);


        /// <summary>
        /// Both delegates are assigned in CreateBuilder before the builder is put into the cache,
        /// so a builder read from the cache always has both.
        /// </summary>
        private LoadByDataRow _handler_dataRow;
        private LoadByCollection _handler_collection;


        /// <summary>
        /// 构造类型
        /// </summary>
        public Type ModelType
        {
            get; private set;
        }


        /// <summary>
        /// The constructor is private, so a builder can only be obtained through CreateBuilder,
        /// which fills in the delegates.
        /// </summary>
        private ObjectBuilder(Type modelType)
        {
            this.ModelType = modelType;
        }


        /// <summary>
        /// 从数据行构造对象实例。
        /// 避免了反射操作，效率更高
        /// </summary>
        /// <param name="recordOfModelData"></param>
        /// <returns></returns>
        internal object Build(DataRow recordOfModelData)
        {
            // A null row is rejected here. Inside the generated delegate, each property read sits
            // in its own catch-all block, so a null row that got that far would give a default
            // object and console errors instead of an exception.
            if (recordOfModelData == null) throw new ArgumentNullException("record");
            
            return _handler_dataRow(recordOfModelData);
        }


        /// <summary>
        /// 从属性集合构造对象实例。
        /// 避免了反射操作，效率更高
        /// </summary>
        /// <param name="collection"></param>
        /// <returns></returns>
        internal object Build(IObjectBuilderDataSource collection)
        {
            // A null collection is replaced by an empty PropertyValueCollection for the model
            // type. Since IsNull is true for every name in it, the result is a freshly constructed
            // object with no properties assigned.
            IObjectBuilderDataSource ds = collection != null ? collection : new PropertyValueCollection(MyType.GetType(this.ModelType, false));

            return _handler_collection(ds);
        }


        #region 静态构造方法

        /// <summary>
        /// 动态创建对象：typeFullName 为类型全名，行数据row的值将对应填充对象中的属性值
        /// </summary>
        /// <param name="typeFullName">要创建的对象的类型的全路径名称</param>
        /// <param name="row">对象属性值对应的行数据</param>
        /// <param name="assemblies">动态搜索的程序集（可选）</param>
        /// <returns></returns>
        public static object CreateObject(string typeFullName, DataRow row,params string[] assemblies)
        {
            // Loaded assemblies are searched first; the third GetType argument makes the name
            // match case-insensitive, and the first assembly that yields a type wins.
            Type type = null;
            Assembly[] assembs = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly a in assembs)
            {
                type = a.GetType(typeFullName, false, true);

                if (type != null)
                    break;
            }
            // Only when no loaded assembly has the type are the given paths loaded with
            // Assembly.LoadFrom, in order; a path that cannot be loaded throws from LoadFrom
            // instead of being skipped.
            if (type == null && assemblies != null && assemblies.Length > 0)
            {
                foreach (string assemblyPath in assemblies)
                {
                    type = Assembly.LoadFrom(assemblyPath).GetType(typeFullName, false, true);
                    if (type != null)
                        break;
                }
            }

            // The result is null, not an exception, when no assembly provides the type.
            if (type == null)
                return null;

            return ObjectBuilder.CreateBuilder(type).Build(row);
        }


        /// <summary>
        /// 从数据行构造业务对象实例
        /// </summary>
        /// <typeparam name="T">返回的对象实例类型</typeparam>
        /// <param name="row">行数据</param>
        /// <returns></returns>
        public static T CreateObject<T>(DataRow row)
        {
            // The cast throws InvalidCastException if T is not the built type or a type it can be
            // assigned to.
            return (T)CreateBuilder(typeof(T)).Build(row);
        }


        /// <summary>
        /// 从指定的属性集合构造对象实例
        /// </summary>
        /// <typeparam name="T">构造的类型</typeparam>
        /// <param name="collection">属性集合</param>
        /// <returns></returns>
        public static T CreateObject<T>(PropertyValueCollection collection = null)
        {
            // A PropertyValueCollection selects the IObjectBuilderDataSource overload of Build, so
            // passing null or nothing yields an object with no properties set.
            return (T)CreateBuilder(typeof(T)).Build(collection);
        }


        /// <summary>
        /// 从数据行构造业务对象实例
        /// </summary>
        /// <param name="type">要构造的对象的类型</param>
        /// <param name="row">行数据</param>
        /// <returns></returns>
        public static object CreateObject(Type type, DataRow row)
        {
            return CreateBuilder(type).Build(row);
        }


        /// <summary>
        /// 从指定的属性集合构造对象实例
        /// </summary>
        /// <param name="type">要构造的对象的类型</param>
        /// <param name="collection"></param>
        /// <returns></returns>
        internal static object CreateObject(Type type, IObjectBuilderDataSource collection = null)
        {
            return CreateBuilder(type).Build(collection);
        }


        /// <summary>
        /// 从数据行构造业务对象实例
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public static object CreateObject(ObjectOperationPerm record)
        {
            // The type comes from the record's MyType owner and the values from its
            // ValueCollection, so building goes through the data-source delegate.
            return CreateBuilder(record.MyType.Owner).Build(record.ValueCollection);
        }


        #endregion


        /// <summary>
        /// A null type throws ArgumentNullException before any cache lookup or TypeGuid call.
        /// </summary>
        private static ObjectBuilder CreateBuilder(Type target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            // This is a check-then-add. Two threads can both miss the cache and both generate IL;
            // TryAdd keeps the first builder, and the final lookup makes every caller use that
            // cached one.
            if (!_cache.ContainsKey(target.TypeGuid().ToString()))
            {
                ObjectBuilder result = new ObjectBuilder(target);

                // The generated code looks DataRow columns up by string with the indexer getter
                // get_Item(string) and IsNull(string), passing each property name as the column
                // name.
                Type rowType = typeof(DataRow);
                //获取Row的索引成员
                MethodInfo getValueMethod = rowType.GetMethod("get_Item", new Type[] { typeof(string) });

                //获取Row的IsNull成员
                MethodInfo isDBNullMethod = rowType.GetMethod("IsNull", new Type[] { typeof(string) });

                // The delegate reads columns named exactly like the model's properties; a row
                // whose columns use other names gives those properties no value.
                result._handler_dataRow = (LoadByDataRow)CreateDynamicMethod("LoadByDataRow" + target.TypeGuid(), target, rowType, getValueMethod, isDBNullMethod).CreateDelegate(typeof(LoadByDataRow));

                // The same generator is reused with IObjectBuilderDataSource.GetValue and IsNull,
                // so any data source that implements them, such as PropertyValueCollection or
                // PropertyValueRow, can feed it.
                Type dsType = typeof(IObjectBuilderDataSource);
                getValueMethod = dsType.GetMethod("GetValue", new Type[] { typeof(string) });
                isDBNullMethod = dsType.GetMethod("IsNull", new Type[] { typeof(string) });
                result._handler_collection = (LoadByCollection)CreateDynamicMethod("LoadByCollection" + target.TypeGuid(), target, dsType, getValueMethod, isDBNullMethod).CreateDelegate(typeof(LoadByCollection));

                if (!_cache.ContainsKey(target.TypeGuid().ToString()))
                {
                    try
                    {
                        // TryAdd returns false rather than throwing if another thread added the
                        // key first; the empty catch absorbs anything else thrown here.
                        _cache.TryAdd(target.TypeGuid().ToString(), result);
                    }
                    catch
                    { }
                }
            }

            return _cache[target.TypeGuid().ToString()];
        }


        //为了提高灵活性，能够支持多种数据源，这里修改构造由来自DataRow的数据生成业务对象为
        //来自一个抽象化的数据源构造业务对象，这个数据源就是 IObjectBuilderDataSource 数据源
        //为了兼容原来的设计，内存数据源 PropertyValueCollection 和 数据库行数据源 PropertyValueRow 都实现了这个接口
        //源代码中，大部分用到Build的地方都在处理DataRow数据构造对象，只有在一个地方：PropertyValueCollection类的ConvertToObject方法，处理了内存集合构造对象的过程。
        //因为这个PropertyValueCollection类实现了IObjectBuilderDataSource接口，所以代码编译运行正常。

        /// <summary>
        /// 为特定类型构造一个动态方法
        /// </summary>
        /// <param name="name">动态方法的名称</param>
        /// <param name="target">要构造的对象的类型</param>
        /// <param name="source"></param>
        /// <param name="getValueMethod"></param>
        /// <param name="isDBNullMethod"></param>
        /// <returns></returns>
        private static DynamicMethod CreateDynamicMethod(string name, Type target, Type source, MethodInfo getValueMethod, MethodInfo isDBNullMethod)
        {
            // The type metadata supplies the property list and each property's table field
            // definition.
            IMyType m = MyType.GetType(target, false);

            // The method returns the target type, takes a single source argument, is owned by the
            // target and has skipVisibility set, so the emitted IL may call non-public members of
            // the target.
            DynamicMethod dm = new DynamicMethod(name, target, new Type[] { source }, target, true);

            ILGenerator generator = dm.GetILGenerator();

            // obj holds the new instance for the whole method; val is reused to hold each fetched
            // value before it is passed on.
            LocalBuilder obj = generator.DeclareLocal(target);
            LocalBuilder val = generator.DeclareLocal(typeof(object));

            // Only a public parameterless constructor is found here; if the type lacks one,
            // GetConstructor returns null and building the builder fails.
            generator.Emit(OpCodes.Newobj, target.GetConstructor(Type.EmptyTypes));
            generator.Emit(OpCodes.Stloc, obj);

            #region 针对设置数据属性方法的IL生成

            // Read-only properties are skipped, so a value in the source for such a property is
            // ignored.
            foreach (PropertyInfo modelProperty in m.GetAllProperties())
            {
                if (modelProperty.CanWrite)
                {
                    ITableField f = m.GetTableField(modelProperty.Name);

                    // Properties with no table field, fields marked redundant or secret, and
                    // columns known not to exist get no IL; a column whose existence is Unknown is
                    // still loaded.
                    if (f != null && !f.IsRedundance && !f.IsSecret && f.ColumnExist != ColumnExistState.NotExists)
                    {
                        //用于异常处理的变量
                        Type excepType = typeof(Exception);
                        // These locals are declared inside the loop, so the method gets one
                        // exception local and one int local per loaded property.
                        LocalBuilder exceptionVariable = generator.DeclareLocal(excepType);
                        LocalBuilder errorCode = generator.DeclareLocal(typeof(int));
                        ConstructorInfo errorConstructor = excepType.GetConstructor(new Type[] { typeof(string) });
                        MethodInfo exceptToString = excepType.GetMethod("ToString");
                        MethodInfo console = typeof(Console).GetMethod("WriteLine", new Type[] { typeof(string), typeof(object) });


                        // The label sits after the assignment but inside the try block, so a null
                        // value jumps straight to the end of that property's block.
                        Label isDBNullLabel = generator.DefineLabel();

                        //获取对象的属性并赋值
                        if (modelProperty != null && modelProperty.GetSetMethod() != null)
                        {
                            generator.BeginExceptionBlock();//开始异常尝试
                            
                            // The null check is emitted only when an IsNull method was found;
                            // without it, every value, including null or DBNull, is passed to
                            // SetPropertyValue.
                            if (isDBNullMethod != null)
                            {
                                generator.Emit(OpCodes.Ldarg_0);            //对应 row 参数
                                generator.Emit(OpCodes.Ldstr, modelProperty.Name);
                                generator.Emit(OpCodes.Callvirt, isDBNullMethod);
                                generator.Emit(OpCodes.Brtrue, isDBNullLabel);
                            }

                            // Stack trace: push obj, call getValue(source, name) and store the
                            // result in val, which leaves obj on the stack; then push the name and
                            // val and call obj.SetPropertyValue(name, val). The raw value is
                            // passed on, so any conversion to the property type is up to
                            // SetPropertyValue.
                            generator.Emit(OpCodes.Ldloc, obj);
                            generator.Emit(OpCodes.Ldarg_0);            //对应 row 参数
                            generator.Emit(OpCodes.Ldstr, modelProperty.Name);
                            generator.Emit(OpCodes.Callvirt, getValueMethod);
                            generator.Emit(OpCodes.Stloc_S, val);
                            generator.Emit(OpCodes.Ldstr, modelProperty.Name);
                            generator.Emit(OpCodes.Ldloc, val);
                            // If the target has no public SetPropertyValue(string, object),
                            // GetMethod returns null and IL generation fails for this type.
                            generator.Emit(OpCodes.Callvirt, target.GetMethod("SetPropertyValue", new Type[] { typeof(string), typeof(object) }));
                        
                            generator.MarkLabel(isDBNullLabel);

                            // On entry to the catch block, the caught exception is on the stack.
                            generator.BeginCatchBlock(excepType);

                            // The timestamp is computed when the IL is generated, so every later
                            // failure of this property prints the same time text.
                            generator.EmitWriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff") + $"【ERROR】【对象赋值】- 类型 {target.FullName} ({m.GetTableName()})属性【{modelProperty.Name}】赋值发生异常。");

                            // The exception is stored, then Console.WriteLine(format,
                            // exception.ToString()) prints it; the format string's timestamp is
                            // also fixed at generation time.
                            generator.Emit(OpCodes.Stloc_S, exceptionVariable);
                            generator.Emit(OpCodes.Ldstr, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff") + "【ERROR】【对象赋值】- 发生异常，异常信息==>> {0}");
                            generator.Emit(OpCodes.Ldloc_S, exceptionVariable);
                            generator.EmitCall(OpCodes.Callvirt, exceptToString, null);
                            generator.EmitCall(OpCodes.Call, console, null);

                            generator.Emit(OpCodes.Ldc_I4_M1);
                            generator.Emit(OpCodes.Stloc_S, errorCode);

                            generator.BeginFinallyBlock();
                            generator.Emit(OpCodes.Endfinally);
                            generator.EndExceptionBlock();//异常尝试结束
                        }
                    }
                }
            }

            #endregion

            // The instance is returned even when some or all property assignments failed.
            generator.Emit(OpCodes.Ldloc, obj);
            generator.Emit(OpCodes.Ret);

            return dm;
        }


    }
}
