/*
 * A generic ListView that loads in two steps. Initial runs a BackgroundWorker, and the worker
 * marshals a refresh back onto the UI thread. BindData starts a separate thread that waits for
 * that step, then hands a DataTable to the UI thread. The IsBusy flag is the handshake between the
 * steps: it starts true, and only the marshalled refresh clears it. Initial therefore has to run,
 * and its UI step has to complete, before bound data is delivered.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Threading;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;

namespace Torlador.Melbetro.Win.DataControls
{
    /// <summary>
    /// 表格数据列表
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DataListView<T>:ListView
    {   
        /// <summary>
        /// DoWork runs on a pool thread and does nothing there except queue the column step onto
        /// the UI thread.
        /// </summary>
        BackgroundWorker work = new BackgroundWorker();
        public event EventHandler AfterDataSourceChanged;

        private delegate void CreateListColumns();
        CreateListColumns CreateListColsDelegate;
        Thread thread_setdatasource;
        delegate void SetDataSource(DataTable data);
        SetDataSource SetDataSourceDelegate;

        /// <summary>
        /// Starts true, so a BindData call made before Initial keeps its thread polling; only
        /// CreateListViewColumnsInvoke clears it.
        /// </summary>
        private Boolean _isBusy = true;
        private Boolean _completeData = false;
        private String _key = "";
        public event EventHandler EndInitial;

        public Boolean IsBusy
        {
            get { return _isBusy; }
            private set { _isBusy = value; }
        }
        public Boolean CompleteData
        {
            get { return _completeData; }
            private set { _completeData = value; }
        }
        public String Key
        {
            get { return _key; }
            private set { _key = value; }
        }
        public T Current
        {
            get { return default(T); }
        }
        public Int32 RowIndex
        {
            get { return 0; }
        }

        private int _oldRowIndex = -1;
        protected Int32 OldRowIndex
        {
            get { return _oldRowIndex; }
            set { _oldRowIndex = value; }
        }
        private int _oldColumnIndex;
        protected Int32 OldColumnIndex
        {
            get { return _oldColumnIndex; }
            set { _oldColumnIndex = value; }
        }

        

        /// <summary>
        /// 类初始化
        /// </summary>
        public DataListView()
        {
            // DesignMode depends on the control's site, which is not yet assigned in the
            // constructor, so this reads false and the handlers are wired.
            if (this.DesignMode == false)
            {
                work.DoWork += new DoWorkEventHandler(work_DoWork);

                CreateListColsDelegate = new CreateListColumns(CreateListViewColumnsInvoke);
                SetDataSourceDelegate = new SetDataSource(SetDataSourceInvoke);
            }
        }
        public void Initial()
        {
            CreateListViewColumns();
            
        }
        private void CreateListViewColumns()
        {
            try
            { 
                // RunWorkerAsync throws InvalidOperationException while the worker is still busy;
                // the catch then disables the whole list.
                work.RunWorkerAsync(); 
            }
            catch (System.Exception e)
            {
                this.Enabled = false; 
            }
        }

        private void work_DoWork(object sender, DoWorkEventArgs e)
        {
            // BeginInvoke needs the control's handle to exist; the delegate runs later on the UI
            // thread.
            this.BeginInvoke(CreateListColsDelegate);
        }
        private void CreateListViewColumnsInvoke()
        {
            // Held true during Refresh and cleared afterwards, which releases any loader thread
            // waiting in SetDataSourceDoWork.
            _isBusy = true;
            this.Refresh(); 
            _isBusy = false;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="table"></param>
        public void BindData(DataTable table)
        {
            SetListViewDataSource(table);//数据列重载DataTable变数
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="datasource"></param>
        private void SetListViewDataSource(DataTable datasource)
        {
            // Each call starts a new thread and stores it in the same field, replacing the earlier
            // reference.
            thread_setdatasource = new Thread(SetDataSourceDoWork);
            thread_setdatasource.Start(datasource);
        }

        private void SetDataSourceDoWork(object datasource)
        {
            // Polls every 200 ms until the UI step started by Initial has run.
            while (IsBusy)
            {
                Thread.Sleep(200);
            }
            try
            {
                // Queues the DataTable for SetDataSourceInvoke on the UI thread; any exception
                // from BeginInvoke, such as one for a missing handle, is swallowed.
                this.BeginInvoke(SetDataSourceDelegate, datasource);
            }
            catch (System.Exception e)
            {
            }
            finally
            {
                // Aborts whichever thread the field references, which is the loader most recently
                // started by SetListViewDataSource.
                thread_setdatasource.Abort();
            }

        }
        private void SetDataSourceInvoke(DataTable datasource)
        {
        }

        public void ClearData()
        {
           
        }

        public void FirstRow()
        {
        }
        public void PrevRow()
        {
        }
        public void NextRow()
        {
        }
        public void LastRow()
        {
        }
        public void Find(String currentRowWhere)
        {
            
        }
        public void Find(String colName, String colValue)
        {
        }

        public void Filtration(String filter)
        {
        }
         
        private void DataListView_CurrentCellChanged(object sender, EventArgs e)
        {
            // Forwards the change to the protected OnCurrentCellChanged hook so subclasses can
            // override it.
            OnCurrentCellChanged(e);
        }

        protected  void OnCurrentCellChanged(EventArgs e)
        {
        }

        public void OrientationLastRow()
        {
        }

        private void DataListView_DataSourceChanged(object sender, EventArgs e)
        {
        }
    }

    
}
