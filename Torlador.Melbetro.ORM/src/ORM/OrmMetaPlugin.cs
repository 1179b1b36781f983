/*
 * Collects the model types of an assembly and uses them to create or alter the mapped database
 * tables and views through MyType, using the plug-in's DB session. Each type passed to
 * InitialTypeAync is kept when it implements the configured model interface, which defaults to
 * IBizObject. Table setup runs in two passes: plain tables first, then views together with any
 * table whose setup returned a negative count. While IsReady is false, InitialTablesAndViewsAsync
 * returns 0 and CacheModelTypes does nothing.
 */
namespace Torlador.Melbetro.ORM
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Threading.Tasks;
    using Torlador.Melbetro.Core;
    using Torlador.Melbetro.DBServices;
    using Torlador.Melbetro.Log;
    using Torlador.Melbetro.ORM.BizModel;
    using Torlador.Melbetro.ORM.DBSchema;
    using Torlador.Melbetro.Containers;

    /// <summary>
    /// 进行Orm初始化与调度的类插件
    /// </summary>
    public class OrmMetaPlugin : MetaPlugin
    {
        private IDBSession _dbSession;
        /// <summary>
        /// Accepted model types in the order InitialTypeAync added them; read only through
        /// ModelTypes.
        /// </summary>
        private List<Type> _m_list = new List<Type>();

        /// <summary>
        /// Interface a type must implement to be kept; when null, InitialTypeAync keeps no type at
        /// all.
        /// </summary>
        private Type _modelInterfaceBase = typeof(IBizObject);

        public Type[] ModelTypes
        {
            // Returns a new array on each read, so callers get a snapshot and cannot change the
            // internal list.
            get { return this._m_list.ToArray(); }
        }

        public IDBSession DbSession
        {
            get { return this._dbSession; }

            private set { this._dbSession = value; }
        }

        protected OrmMetaPlugin(Assembly assembly, string category = "", IDBSession dbSession = null, bool isFramework = false)
            : this(assembly, category, dbSession, isFramework, typeof(IBizObject))
        {
        }

        public OrmMetaPlugin(Assembly assembly, string category, IDBSession dbSession, bool isFramework, Type modelInterfaceBase)
            : base(assembly, category, isFramework)
        {
            // Stored before the assembly check; a null session is accepted here.
            this.DbSession = dbSession;

            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }

            this._modelInterfaceBase = modelInterfaceBase;
        }

        public void InitialModelType<T>()
           where T : IOperation, new()
        {
            MyType.GetType<T>(false);
        }

        /// <summary>
        /// 初始化本插件包含的模型类型所映射的数据库表及视图。
        /// </summary>
        /// <returns>未获取到表结构的类型数与各表初始化结果之和</returns>
        public async Task<int> InitialTablesAndViewsAsync(TableExistOperationType operationType = TableExistOperationType.Alter)
        {
            if (!IsReady)
            {
                return 0;
            }

            // Sum of one per type without a table schema plus each non-negative setup result.
            // Example: three types, one without schema and two returning 1, give 3.
            int rs = 0;
            ILogService logger = ServicesContainer.GetService<ILogService>();
            // Paired with CommitCapture just before the method returns.
            logger.BeginCapture("");

            logger.Info(MetaCodes.InitialTablesStart, Title + "," + "待操作" + ModelTypes.Length.ToString() + "个表。");

            var typestmp = ModelTypes;
            List<TableSchema> _viewList = new List<TableSchema>();
            foreach (Type t in typestmp)
            {
                // Types that MyType does not resolve are skipped and not counted.
                IMyType mytype = MyType.GetType(t, false);
                if (mytype != null)
                {
                    var ts = mytype.GetTableSchema(false);
                    if (ts == null)
                    {
                        rs++; continue;
                    }
                    else if (ts.Table.IsView)
                    {
                        // views are made in the second pass, once every table of the plug-in is there
                        _viewList.Add(ts);
                    }
                    else
                    {
                        // For tables with a division route the type name is logged instead of a
                        // single table name.
                        logger.Info(MetaCodes.InitialTable, ts.DivisionTableRoute != null ? t.FullName : mytype.GetTableName());
                        try
                        {
                            int x = await MyType.InitialTableOrViewAsync(DbSession, ts, operationType);
                            if (x < 0)
                            {
                                // A negative result defers this table to the second pass, after
                                // the other tables of the plug-in have been set up.
                                _viewList.Add(ts);
                                continue;
                            }
                            rs += x;
                        }
                        catch (Exception e)
                        {
                            // A failure is logged and the loop goes on; the failed type adds
                            // nothing to the result.
                            logger.Error(MetaCodes.InitialTableFail, mytype.GetTableName(), e.ToString());
                        }
                    }
                }
            }
            foreach (var ts in _viewList)
            {
                logger.Info(MetaCodes.InitialTable, ts.DivisionTableRoute != null ? ts.Owner.Owner.FullName : ts.Table.Name);
                try
                {
                    // In this pass a negative result is dropped without a further retry.
                    int x = await MyType.InitialTableOrViewAsync(DbSession, ts, operationType);
                    if (x < 0)
                    {
                        continue;
                    }
                    rs += x;
                }
                catch (Exception e)
                {
                    logger.Error(MetaCodes.InitialTableFail, ts.Table.Name, e.ToString());
                }
            }
            logger.Info(MetaCodes.InitialTablesCompleted, Title);
            logger.CommitCapture();
            return rs;
        }

        /// <summary>
        /// 初始化模型类型所映射的数据库表
        /// </summary>
        /// <typeparam name="T">模型类型</typeparam>
        public async Task InitialTableOrViewAsync<T>(TableExistOperationType operationType = TableExistOperationType.Alter)
          where T : IOperation, new()
        {
            bool rc = false;
            // Linear search of the snapshot; T must be one of this plug-in's accepted types.
            foreach (Type mtype in ModelTypes)
            {
                rc = mtype == typeof(T);
                if (rc)
                {
                    break;
                }
            }

            if (rc)
            {
                await MyType.InitialTableOrViewAsync<T>(DbSession, operationType);
            }
            else
            {
                // Also thrown when the types have not been collected yet, because the list is then
                // empty.
                throw new Exception("初始化类型：" + typeof(T).FullName + "失败，组件未初始化或类型不属于该组件。");
            }
        }

        protected override async Task InitialTypeAync(Type type)
        {
            await Task.Run(() =>
            {
                // Matches by the interface's full-name string through GetInterface, not by
                // comparing Type objects.
                if (_modelInterfaceBase != null && type.GetInterface(_modelInterfaceBase.FullName) != null)
                {
                    _m_list.Add(type);
                }
            });
        }

        /// <summary>
        /// 在新的任务中初始化模型并缓存类型信息。
        /// </summary>
        public void CacheModelTypes()
        {
            if (IsReady == false)
            {
                return;
            }
            // The task is started but not returned, so callers cannot await it or see its
            // exceptions.
            Task tsk = new Task(() =>
            {
                foreach (Type t in ModelTypes)
                {
                    MyType.GetType(t, false);
                }
            });
            tsk.Start();
        }
    }
}
