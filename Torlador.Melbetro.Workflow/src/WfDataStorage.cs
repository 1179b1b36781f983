/*
 * Gives workflow code access, through one database session, to the tables behind the ten workflow
 * model types. The static constructor touches each model type through MyType once. InitialTable
 * creates the tables from the schemas that MyType returns, and GetObject and GetObjects read rows
 * back through the same session. Instance members use the session passed to the constructor; the
 * static overloads take one explicitly.
 */
using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.Workflow.Core;
using Torlador.Melbetro.Workflow.Model;
using System.Linq.Expressions;

namespace Torlador.Melbetro.Workflow
{
    /// <summary>
    /// 工作流数据存储服务
    /// 提供了工作流数据表的初始化，数据读取的功能
    /// </summary>
    public class WfDataStorage : BaseService, IWfDataStorage
    {
        /// <summary>
        /// Set only by the constructor; every instance operation runs on this session.
        /// </summary>
        public IDBSession DBSession
        {
            get;
            private set;
        }

       

        /// <summary>
        /// Runs once, before the class is first used, so all ten model types have already gone
        /// through MyType.GetType before InitialTable or the readers need them.
        /// </summary>
        static WfDataStorage()
        {
            //进行类型缓存
            MyType.GetType<WfActionLogModel>();
            MyType.GetType<WfActionModel>();
            MyType.GetType<WfPathModel>();
            MyType.GetType<WfStateConditionModel>();
            MyType.GetType<WfStateLogModel>();
            MyType.GetType<WfStateModel>();
            MyType.GetType<WfTemplateModel>();
            MyType.GetType<WfTemplateActionModel>();
            MyType.GetType<WfEntityModel>();
            MyType.GetType<WfEventModel>();
        }

        /// <summary>
        /// Creates the ten tables one after another, passing drop to each. It defaults to Drop. If
        /// a CreateTable call throws, the tables after it in this list are not created.
        /// </summary>
        public static void InitialTable(IDBSession _dbSession, TableExistOperationType drop = TableExistOperationType.Drop)
        {
            _dbSession.CreateTable(MyType.GetType<WfActionLogModel>().GetTableSchema(), drop);
            _dbSession.CreateTable(MyType.GetType<WfActionModel>().GetTableSchema(), drop);
            _dbSession.CreateTable(MyType.GetType<WfPathModel>().GetTableSchema(), drop);
            _dbSession.CreateTable(MyType.GetType<WfStateConditionModel>().GetTableSchema(), drop);
            _dbSession.CreateTable(MyType.GetType<WfStateLogModel>().GetTableSchema(), drop);
            
            _dbSession.CreateTable(MyType.GetType<WfStateModel>().GetTableSchema(), drop);
            _dbSession.CreateTable(MyType.GetType<WfTemplateModel>().GetTableSchema(), drop);
            _dbSession.CreateTable(MyType.GetType<WfTemplateActionModel>().GetTableSchema(), drop);
            _dbSession.CreateTable(MyType.GetType<WfEntityModel>().GetTableSchema(), drop);
            _dbSession.CreateTable(MyType.GetType<WfEventModel>().GetTableSchema(), drop);
        }

        /// <summary>
        /// The same as the overload above, for the single model type T.
        /// </summary>
        public static void InitialTable<T>(IDBSession _dbSession, TableExistOperationType drop = TableExistOperationType.Drop) where T : WfModelBase, new()
        {
            _dbSession.CreateTable(MyType.GetType<T>().GetTableSchema(), drop);
        }

        /// <summary>
        /// Forwards to the static overload with this instance's DBSession.
        /// </summary>
        public void InitialTable(TableExistOperationType drop = TableExistOperationType.Drop)
        {
            InitialTable(DBSession, drop);
        }

        public void InitialTable<T>(TableExistOperationType drop = TableExistOperationType.Drop) where T : WfModelBase, new()
        {
            InitialTable<T>(DBSession, drop);
        }

        public WfDataStorage(IDBSession _dbSession):base(false)
        {
            DBSession = _dbSession;
        }

        public T GetObject<T>(string id) where T : WfModelBase, new()
        {
            return MyType.GetObject<T>(DBSession, null, id);
        }

        /// <summary>
        /// The expression is passed on as is; what it filters is decided by MyType.GetObjects.
        /// </summary>
        public T[] GetObjects<T>(Expression<Func<T, bool>> expression) where T : WfModelBase, new()
        {
            return MyType.GetObjects<T>(DBSession, null, expression);
        }

        /// <summary>
        /// Reports Single as this service's life scope.
        /// </summary>
        public override ServiceLifeScope LifeScope
        {
            get { return ServiceLifeScope.Single; }
        }

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);
    }
}
