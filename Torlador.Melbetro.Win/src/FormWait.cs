/*
 * Shows a borderless splash form with a text label over a background image, then closes it in one
 * of two ways. When it is built with a WaitTask, the Shown event starts a BackgroundWorker, which
 * starts a thread that Invokes the task on the UI thread and closes the form in a finally block.
 * When it is built with a span, the span is split into _TIME_SPAN_COUNT timer intervals, and each
 * tick is counted until the form closes itself. The timer stays disabled until the form is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Torlador.Melbetro.Win
{
    /// <summary>
    /// 等待窗体。
    /// </summary>
    public class FormWait : Form
    {
        /// <summary>
        /// Counts timer ticks since the form was shown.
        /// </summary>
        private int _timers;
        /// <summary>
        /// Total wait in milliseconds. It stays 0 for the task constructors, so their timer never
        /// starts.
        /// </summary>
        private int _timeSpan;
        WaitTask _task;
        /// <summary>
        /// The form closes on the tick after this count is exceeded. With span 1000 the interval is
        /// 200 ms, so the form closes on the sixth tick at about 1200 ms.
        /// </summary>
        int _TIME_SPAN_COUNT = 5;

        /// <summary>
        /// 当前时长。
        /// </summary>
        public int TimeSpan
        {
            get { return _timeSpan; }
            private set
            {

                _timeSpan = value;
                // Integer division, so a span below 5 gives an interval of 0, which Windows Forms
                // Timer rejects by throwing ArgumentOutOfRangeException.
                timer.Interval = _timeSpan / _TIME_SPAN_COUNT;
            }
        }

        /// <summary>
        /// 等待文本。
        /// </summary>
        public string WaitingText
        {
            get { return lblText.Text; }
            set { lblText.Text = value; }
        }

        /// <summary>
        /// 从任务构造。
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="method"></param>
        public FormWait(string msg, WaitTask method)
        {
            InitializeComponent();
            timer.Enabled = false;
            this.Shown += FrmWait_Shown;
            // Putting the label inside the picture box lets its transparent background show the
            // image.
            backImageBox.Controls.Add(lblText);
            WaitingText = msg;
            StartPosition = FormStartPosition.CenterParent;
            // Resource.bg is the default background, and the image constructors replace it.
            backImageBox.Image = Resource.bg;
            _task = method;
        }

        /// <summary>
        /// 从任务构造。
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="method"></param>
        public FormWait(Image image, string msg, WaitTask method) : this(msg, method)
        {
            // The form takes the image's size. A null image keeps the designer size and clears the
            // default background.
            if (image != null)
            {
                this.Size = image.Size;
            }
            backImageBox.Image = image;
        }

        /// <summary>
        /// 从超时构造。
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="method"></param>
        public FormWait(Image image, int span, string msg) : this(msg, null)
        {
            if (image != null)
            {
                this.Size = image.Size;
            }
            timer.Interval = 50;
            TimeSpan = span;
            // The Tick handler is attached here, so counting runs only on forms built with a span.
            timer.Tick += timer_Tick;
            backImageBox.Image = image;
        }

        void FrmWait_Shown(object sender, EventArgs e)
        {
            if (TimeSpan > 0)
            {
                timer.Enabled = true;
            }
            if (_task != null)
            {
                // The worker starts a separate thread, which calls Invoke, so _task runs on the UI
                // thread and blocks the form while it runs.
                BackgroundWorker task = new BackgroundWorker();

                task.DoWork += (s, e1) =>
                {
                    new System.Threading.Thread(() =>
                    {
                        try
                        {
                            // Exceptions thrown by the task are rethrown by Invoke on the helper
                            // thread and swallowed by the empty catch. The finally block still
                            // closes the form either way.
                            Invoke(new WaitTask(() =>
                            {
                                try
                                {
                                    _task();
                                }
                                finally
                                {
                                    this.Close();
                                }
                            }));
                        }
                        catch { }
                    }).Start();
                };

                task.RunWorkerAsync();
            }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                _timers += 1;
                // Closes once the count passes _TIME_SPAN_COUNT, which is the sixth tick by
                // default.
                if (_timers > _TIME_SPAN_COUNT)
                {
                    this.Close();
                    // Releases the form and its timer right after closing it.
                    this.Dispose();
                }
            }
            catch { }
        }

        /// <summary>
        /// 释放资源。
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // components holds the timer, so disposing it also stops ticks.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblText = new System.Windows.Forms.Label();
            this.backImageBox = new System.Windows.Forms.PictureBox();
            this.timer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.backImageBox)).BeginInit();
            this.SuspendLayout();
            // 
            // lblText
            // 
            this.lblText.BackColor = System.Drawing.Color.Transparent;
            this.lblText.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.lblText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblText.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblText.ForeColor = System.Drawing.Color.White;
            this.lblText.Location = new System.Drawing.Point(0, 0);
            this.lblText.Margin = new System.Windows.Forms.Padding(0);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(400, 124);
            this.lblText.TabIndex = 0;
            this.lblText.Text = "正在处理,请稍候...";
            this.lblText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // backImageBox
            // 
            this.backImageBox.BackColor = System.Drawing.SystemColors.Control;
            this.backImageBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.backImageBox.Location = new System.Drawing.Point(0, 0);
            this.backImageBox.Margin = new System.Windows.Forms.Padding(0);
            this.backImageBox.Name = "backImageBox";
            this.backImageBox.Size = new System.Drawing.Size(400, 124);
            this.backImageBox.TabIndex = 1;
            this.backImageBox.TabStop = false;
            // 
            // frmWait
            // 
            this.ClientSize = new System.Drawing.Size(400, 124);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.backImageBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "frmWait";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "frmWait";
            ((System.ComponentModel.ISupportInitialize)(this.backImageBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// 等待任务。
        /// </summary>
        public delegate void WaitTask();
        private System.Windows.Forms.Label lblText;
        private System.Windows.Forms.PictureBox backImageBox;
        private System.Windows.Forms.Timer timer;
        private System.ComponentModel.IContainer components;
    }
}
