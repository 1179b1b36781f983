/*
 * Modal viewer that shows read-only text with a caller-chosen set of buttons and returns the
 * button pressed. ShowDialog hides every button, sets the caption, the info type and the text,
 * places the requested buttons from right to left, and then blocks until the window closes. Each
 * closing handler sets DialogResult and records its own MultiLineMessageBoxButton in _result,
 * which ShowDialog returns. Print and Save As leave the window open. Print feeds the text to a
 * print preview through a reader kept in a field, and the page handler walks that reader page by
 * page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Torlador.Melbetro.Win
{
    /// <summary>
    /// Modal text viewer behind MultiLineMessageBox. It reports the pressed button as a
    /// MultiLineMessageBoxButton, which tells apart buttons that share a DialogResult.
    /// </summary>
    internal class FormMessageBox : Form
    {
        /// <summary>
        /// Stays BUTTON_NONE when the window closes without any button handler running.
        /// </summary>
        MultiLineMessageBoxButton _result=MultiLineMessageBoxButton.BUTTON_NONE;

        /// <summary>
        /// Backing field for InfoType, which the InfoDescribe setter reads to choose its prefix.
        /// </summary>
        MultiLineMessageBoxInfoType infoType;

        /// <summary>
        /// Kept in fields because pd_PrintPage reads them across several page calls.
        /// </summary>
        StreamReader streamToPrint;
        Font printFont;
        /// <summary>
        /// Also used as the print document name and as the default file name for Save As.
        /// </summary>
        string caption = "";
        /// <summary>
        /// Created once with the form and reused on every Print click; each click gives it a new
        /// Document.
        /// </summary>
        PrintPreviewDialog printPreviewDialog = new PrintPreviewDialog();
        /// <summary>
        /// The form holds only designer defaults until the ShowDialog overload below fills in the
        /// caption, text and buttons.
        /// </summary>
        public FormMessageBox()
        {
            InitializeComponent();
            // Reading Handle here creates the window handle before the form is first shown.
            // user32 is Windows only (Mono on Linux has no such library)
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                Win32.Win32API.DisableFormSysMenuButton(Handle);
        }

        /// <summary>
        /// Plain wrapper over infoType. Setting it does not change text that is already shown.
        /// </summary>
        MultiLineMessageBoxInfoType InfoType
        {
            get
            {
                return infoType;
            }
            set
            {
                infoType = value;
            }
        }

        string InfoDescribe
        {
            get
            {
                return labInfoDescribe.Text;
            }
            set
            {
                // Every known info type puts a line break in front, so the text starts on the
                // second line; an unknown type adds nothing. The getter returns the text with that
                // break, so printing and saving include it.
                string preStr = "";
                switch (InfoType)
                {
                    case MultiLineMessageBoxInfoType.INFO_ERROR:
                        preStr = "\r\n";
                        break;
                    case MultiLineMessageBoxInfoType.INFO_PRINT:
                        preStr = "\r\n";
                        break;
                    case MultiLineMessageBoxInfoType.INFO_INFO:
                        preStr = "\r\n";
                        break;
                    case MultiLineMessageBoxInfoType.INFO_WARN:
                        preStr = "\r\n";
                        break;
                    default:
                        break;
                }
                labInfoDescribe.Text = preStr + value;
            }
        }

        string Caption
        {
            get
            {
                return caption;
            }
            set
            {
                // The field keeps the untrimmed value, and printing and saving use that value;
                // only the title bar uses the trimmed one.
                caption = value;
                // A blank caption leaves just the fixed title, and a null caption throws on Trim.
                this.Text = "文本查看器" + (caption.Trim() == "" ? "" : "—" + caption.Trim());
            }
        }

        private void torladorFormMessageBox_Load(object sender, EventArgs e)
        {
            // Initial focus follows a fixed priority, not the order the caller passed: SaveAs,
            // Print, SaveAndAdd, Save, Modify, Close. OK, Yes, No and Ignore are never chosen
            // here.
            labInfoDescribe.Margin = new Padding(10, 10, 10, 10);

            if (btn_SaveAs.Visible)
            {
                btn_SaveAs.Select();
                return;
            }
            if (btn_Print.Visible)
            {
                btn_Print.Select();
                return;
            }
            if (btn_SaveAndAdd.Visible)
            {
                btn_SaveAndAdd.Select();
                return;
            }
            if (btn_Save.Visible)
            {
                btn_Save.Select();
                return;
            }
            if (btn_Modify.Visible)
            {
                btn_Modify.Select();
                return;
            }
            if (btn_Close.Visible)
            {
                btn_Close.Select();
                return;
            }
        }

        /// <summary>
        /// Load fires inside base.ShowDialog, after the loop below has placed the buttons, so its
        /// priority order decides the first focus over the Focus calls made here. If only OK, Yes,
        /// No or Ignore are shown, Load selects nothing.
        /// </summary>
        public MultiLineMessageBoxButton ShowDialog(MultiLineMessageBoxInfoType infoType, string caption, string text, params MultiLineMessageBoxButton[] buttons)
        {
            // Every button is hidden first so only the requested ones show.
            btn_Modify.Visible = false;
            btn_Close.Visible = false;
            btn_Ignore.Visible = false;
            btn_No.Visible = false;
            btn_Save.Visible = false;
            btn_Print.Visible = false;
            btn_SaveAndAdd.Visible = false;
            btn_SaveAs.Visible = false;
            btn_OK.Visible = false;
            btn_Yes.Visible = false;

            Caption = caption;
            // InfoType has to be set before InfoDescribe because the text setter picks its prefix
            // from the current InfoType. In the other order the text would get the prefix for the
            // type left over from an earlier call.
            InfoType = infoType;
            InfoDescribe = text;

            // Buttons are laid out right to left, 80 px apart for 75 px wide buttons: the first at
            // x 405, then 325, 245, 165, 85 and 5. A seventh would start at -75, left of the group
            // box.
            int x = 405, y = 15;
            // Holds the button currently being placed; it is not the final focus target.
            Button toFocusBtn = null;
            foreach (MultiLineMessageBoxButton item in buttons)
            {
                switch (item)
                {
                    // NONE and unknown values are skipped without using up a slot. A button listed
                    // twice moves to the later slot and leaves the earlier one empty.
                    case MultiLineMessageBoxButton.BUTTON_NONE:
                        continue;
                    case MultiLineMessageBoxButton.BUTTON_CLOSE:
                        toFocusBtn = btn_Close;
                        break;

                    case MultiLineMessageBoxButton.BUTTON_IGNORE:
                        toFocusBtn = btn_Ignore;
                        break;

                    case MultiLineMessageBoxButton.BUTTON_NO:
                        toFocusBtn = btn_No;
                        break;

                    case MultiLineMessageBoxButton.BUTTON_MODIFY:
                        toFocusBtn = btn_Modify;
                        break;

                    case MultiLineMessageBoxButton.BUTTON_OK:
                        toFocusBtn = btn_OK;
                        break;

                    case MultiLineMessageBoxButton.BUTTON_PRINT:
                        toFocusBtn = btn_Print;
                        break;

                    case MultiLineMessageBoxButton.BUTTON_SAVE:
                        toFocusBtn = btn_Save;
                        break;

                    case MultiLineMessageBoxButton.BUTTON_SAVEANDADD:
                        toFocusBtn = btn_SaveAndAdd;
                        break;

                    case MultiLineMessageBoxButton.BUTTON_SAVEAS:
                        toFocusBtn = btn_SaveAs;
                        break;

                    case MultiLineMessageBoxButton.BUTTON_YES:
                        toFocusBtn = btn_Yes;
                        break;

                    default:
                        continue;
                }
                // For example, buttons (OK, NO) put OK at x 405 and NO at 325. In the 504 px wide
                // group box the rightmost button ends at 405 + 75 = 480. The designer positions of
                // the buttons are replaced here.
                toFocusBtn.Location = new Point(x, y);
                toFocusBtn.Visible = true;
                toFocusBtn.Focus();
                x = x - 80;
            }
            // Blocks until the window closes; _result then holds whatever the last handler set.
            base.ShowDialog();

            return _result;
        }

        private void btn_SaveAndAdd_Click(object sender, EventArgs e)
        {
            // Save-and-add shares DialogResult.Yes with the Yes button; only _result tells them
            // apart.
            DialogResult = DialogResult.Yes;
            _result = MultiLineMessageBoxButton.BUTTON_SAVEANDADD;
            Close();
        }

        /// <summary>
        /// Save shares DialogResult.OK with the OK button; only _result tells them apart.
        /// </summary>
        private void btn_Save_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            _result = MultiLineMessageBoxButton.BUTTON_SAVE;
            Close();
        }

        /// <summary>
        /// Modify reports DialogResult.Retry, so a caller that checks only DialogResult sees it as
        /// a retry.
        /// </summary>
        private void btn_Modify_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Retry;
            _result = MultiLineMessageBoxButton.BUTTON_MODIFY;
            Close();
        }

        /// <summary>
        /// Cancel comes from this button only; the explicit Close matches the other handlers that
        /// call Close.
        /// </summary>
        private void btn_Close_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            _result = MultiLineMessageBoxButton.BUTTON_CLOSE;
            Close();
        }

        private void btn_Print_Click(object sender, EventArgs e)
        {
            // The text is encoded as GB2312 and read back with the same encoding. Any character
            // GB2312 lacks comes out as a replacement character.
            Stream streamToPrint1 = new MemoryStream(Encoding.GetEncoding("GB2312").GetBytes(InfoDescribe), true);
            try
            {
                streamToPrint = new StreamReader(streamToPrint1, Encoding.GetEncoding("GB2312"));
                printFont = new Font("宋体", 12);
                PrintDocument pd = new PrintDocument();
                pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);
                // Margins are in hundredths of an inch, so 10 gives a tenth of an inch on the
                // left; the other margins keep their defaults.
                pd.DefaultPageSettings.Margins.Left = 10;
                // PrintFileName comes into play only when the user prints to a file. Both names
                // use the untrimmed caption.
                pd.PrinterSettings.PrintFileName = Caption;
                pd.DocumentName = Caption;
                printPreviewDialog.Document = pd;
                // The preview calls pd_PrintPage for each page it renders, and again if the user
                // prints from it.
                printPreviewDialog.ShowDialog();
            }
            catch (System.Exception ex)
            {
                // The error is shown and the window stays open; the finally block still closes the
                // streams.
                MessageBox.Show("文本打印失败。" + ex.Message, "提示信息", MessageBoxButtons.OK);
            }
            finally
            {
                // Both streams are closed only after the preview closes, since the preview may
                // read the reader again until then.
                streamToPrint1.Close();
                streamToPrint.Close();
            }
        }

        /// <summary>
        /// Runs once per page. Each call continues from where the previous page stopped because
        /// streamToPrint keeps its position between calls, so the page number is never tracked
        /// explicitly.
        /// </summary>
        private void pd_PrintPage(object sender, PrintPageEventArgs ev)
        {
            float linesPerPage = 0;
            float yPos = 0;
            int count = 0;
            float leftMargin = ev.MarginBounds.Left;
            float topMargin = ev.MarginBounds.Top;
            string line = null;
            // Calculate the number of lines per page.
            linesPerPage = ev.MarginBounds.Height / printFont.GetHeight(ev.Graphics);
            // Lines per page is the margin height divided by the font's line height; for example,
            // 900 / 18 gives 50 lines, counted 0 to 49.
            while (count < linesPerPage && (line = streamToPrint.ReadLine()) != null)
            {
                // Line count sits count line heights below the top margin. With an 18-unit line
                // height, the fourth line (count 3) is drawn at top + 54.
                yPos = topMargin + (count * printFont.GetHeight(ev.Graphics));
                // DrawString at a point, not inside a rectangle, does not wrap. A line wider than
                // the page runs past the right margin, just as the text box shows it without word
                // wrap.
                ev.Graphics.DrawString(line, printFont, Brushes.Black, leftMargin, yPos, new StringFormat());
                count++;
            }
            // line is non-null when the page filled up before the reader ran out.
            if (line != null)
            {
                // The next call reads the line after the last one drawn, so no line is skipped or
                // repeated across pages.
                ev.HasMorePages = true;
            }
            else
            {
                ev.HasMorePages = false;
                // Rewound after the last page so the next render, such as printing from the
                // preview, starts at the first line again.
                streamToPrint.BaseStream.Position = 0;
            }
        }

        private void btn_SaveAs_Click(object sender, EventArgs e)
        {
            // Saved in the system default ANSI code page, not the GB2312 used for printing. Saving
            // leaves the window open.
            byte[] strVal = Encoding.Default.GetBytes(InfoDescribe);
            // DefaultExt appends .txt when the user types a name with no extension.
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.DefaultExt = "txt";
            // The file name is prefilled from the untrimmed caption; an empty caption leaves the
            // name box blank.
            dialog.FileName = Caption;
            dialog.Filter = "文本文件(*.txt)|*.txt";
            // If the dialog is cancelled, nothing is written and the encoded bytes are discarded.
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                // FileMode.Create replaces an existing file of that name.
                FileStream fs = new FileStream(dialog.FileName, FileMode.Create);
                fs.Write(strVal, 0, strVal.Length);
                fs.Close();
            }
        }

        private void btn_OK_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it, so these four handlers need no Close
            // call.
            this.DialogResult = DialogResult.OK;
            _result = MultiLineMessageBoxButton.BUTTON_OK;
        }

        private void btn_NO_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.No;
            _result = MultiLineMessageBoxButton.BUTTON_NO;
        }

        private void btn_Ignore_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Ignore;
            _result = MultiLineMessageBoxButton.BUTTON_IGNORE;
        }

        /// <summary>
        /// Yes shares DialogResult.Yes with SaveAndAdd; the value stored in _result separates them.
        /// </summary>
        private void btn_Yes_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Yes;
            _result = MultiLineMessageBoxButton.BUTTON_YES;
        }

        /// <summary>
        /// 释放资源。
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent here never assigns components. The null check therefore skips it
            // and only base.Dispose runs; the preview dialog is not part of components.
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
            this.btn_SaveAndAdd = new System.Windows.Forms.Button();
            this.btn_Save = new System.Windows.Forms.Button();
            this.btn_Modify = new System.Windows.Forms.Button();
            this.torladorGroupBoxOpertion = new System.Windows.Forms.GroupBox();
            this.btn_Yes = new System.Windows.Forms.Button();
            this.btn_Ignore = new System.Windows.Forms.Button();
            this.btn_No = new System.Windows.Forms.Button();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_SaveAs = new System.Windows.Forms.Button();
            this.btn_Print = new System.Windows.Forms.Button();
            this.btn_Close = new System.Windows.Forms.Button();
            this.torladorGroupBox_Info = new System.Windows.Forms.GroupBox();
            this.labInfoDescribe = new System.Windows.Forms.TextBox();
            this.torladorGroupBoxOpertion.SuspendLayout();
            this.torladorGroupBox_Info.SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_SaveAndAdd
            // 
            this.btn_SaveAndAdd.BackColor = System.Drawing.SystemColors.Control;
            this.btn_SaveAndAdd.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_SaveAndAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_SaveAndAdd.Location = new System.Drawing.Point(286, 0);
            this.btn_SaveAndAdd.Name = "btn_SaveAndAdd";
            this.btn_SaveAndAdd.Size = new System.Drawing.Size(75, 23);
            this.btn_SaveAndAdd.TabIndex = 3;
            this.btn_SaveAndAdd.Text = "保存并添加";
            this.btn_SaveAndAdd.UseVisualStyleBackColor = true;
            this.btn_SaveAndAdd.Click += new System.EventHandler(this.btn_SaveAndAdd_Click);
            // 
            // btn_Save
            // 
            this.btn_Save.BackColor = System.Drawing.SystemColors.Control;
            this.btn_Save.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_Save.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_Save.Location = new System.Drawing.Point(286, 25);
            this.btn_Save.Name = "btn_Save";
            this.btn_Save.Size = new System.Drawing.Size(75, 23);
            this.btn_Save.TabIndex = 6;
            this.btn_Save.Text = "保　存";
            this.btn_Save.UseVisualStyleBackColor = true;
            this.btn_Save.Click += new System.EventHandler(this.btn_Save_Click);
            // 
            // btn_Modify
            // 
            this.btn_Modify.BackColor = System.Drawing.SystemColors.Control;
            this.btn_Modify.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_Modify.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_Modify.Location = new System.Drawing.Point(367, 0);
            this.btn_Modify.Name = "btn_Modify";
            this.btn_Modify.Size = new System.Drawing.Size(75, 23);
            this.btn_Modify.TabIndex = 7;
            this.btn_Modify.Text = "修　改";
            this.btn_Modify.UseVisualStyleBackColor = true;
            this.btn_Modify.Click += new System.EventHandler(this.btn_Modify_Click);
            // 
            // torladorGroupBoxOpertion
            // 
            this.torladorGroupBoxOpertion.BackColor = System.Drawing.SystemColors.Control;
            this.torladorGroupBoxOpertion.Controls.Add(this.btn_Yes);
            this.torladorGroupBoxOpertion.Controls.Add(this.btn_Ignore);
            this.torladorGroupBoxOpertion.Controls.Add(this.btn_No);
            this.torladorGroupBoxOpertion.Controls.Add(this.btn_OK);
            this.torladorGroupBoxOpertion.Controls.Add(this.btn_SaveAs);
            this.torladorGroupBoxOpertion.Controls.Add(this.btn_Print);
            this.torladorGroupBoxOpertion.Controls.Add(this.btn_Close);
            this.torladorGroupBoxOpertion.Controls.Add(this.btn_SaveAndAdd);
            this.torladorGroupBoxOpertion.Controls.Add(this.btn_Save);
            this.torladorGroupBoxOpertion.Controls.Add(this.btn_Modify);
            this.torladorGroupBoxOpertion.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.torladorGroupBoxOpertion.Location = new System.Drawing.Point(0, 219);
            this.torladorGroupBoxOpertion.Name = "torladorGroupBoxOpertion";
            this.torladorGroupBoxOpertion.Size = new System.Drawing.Size(504, 48);
            this.torladorGroupBoxOpertion.TabIndex = 9;
            this.torladorGroupBoxOpertion.TabStop = false;
            this.torladorGroupBoxOpertion.Text = "操作";
            // 
            // btn_Yes
            // 
            this.btn_Yes.BackColor = System.Drawing.SystemColors.Control;
            this.btn_Yes.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_Yes.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_Yes.Location = new System.Drawing.Point(46, 26);
            this.btn_Yes.Name = "btn_Yes";
            this.btn_Yes.Size = new System.Drawing.Size(75, 23);
            this.btn_Yes.TabIndex = 16;
            this.btn_Yes.Text = "是";
            this.btn_Yes.UseVisualStyleBackColor = true;
            this.btn_Yes.Click += new System.EventHandler(this.btn_Yes_Click);
            // 
            // btn_Ignore
            // 
            this.btn_Ignore.BackColor = System.Drawing.SystemColors.Control;
            this.btn_Ignore.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_Ignore.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_Ignore.Location = new System.Drawing.Point(127, 26);
            this.btn_Ignore.Name = "btn_Ignore";
            this.btn_Ignore.Size = new System.Drawing.Size(75, 23);
            this.btn_Ignore.TabIndex = 15;
            this.btn_Ignore.Text = "忽略";
            this.btn_Ignore.UseVisualStyleBackColor = true;
            this.btn_Ignore.Click += new System.EventHandler(this.btn_Ignore_Click);
            // 
            // btn_No
            // 
            this.btn_No.BackColor = System.Drawing.SystemColors.Control;
            this.btn_No.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_No.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_No.Location = new System.Drawing.Point(46, -1);
            this.btn_No.Name = "btn_No";
            this.btn_No.Size = new System.Drawing.Size(75, 23);
            this.btn_No.TabIndex = 14;
            this.btn_No.Text = "否";
            this.btn_No.UseVisualStyleBackColor = true;
            this.btn_No.Click += new System.EventHandler(this.btn_NO_Click);
            // 
            // btn_OK
            // 
            this.btn_OK.BackColor = System.Drawing.SystemColors.Control;
            this.btn_OK.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_OK.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_OK.Location = new System.Drawing.Point(127, -1);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(75, 23);
            this.btn_OK.TabIndex = 13;
            this.btn_OK.Text = "确定";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_SaveAs
            // 
            this.btn_SaveAs.BackColor = System.Drawing.SystemColors.Control;
            this.btn_SaveAs.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_SaveAs.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_SaveAs.Location = new System.Drawing.Point(208, -1);
            this.btn_SaveAs.Name = "btn_SaveAs";
            this.btn_SaveAs.Size = new System.Drawing.Size(75, 23);
            this.btn_SaveAs.TabIndex = 12;
            this.btn_SaveAs.Text = "另存为";
            this.btn_SaveAs.UseVisualStyleBackColor = true;
            this.btn_SaveAs.Click += new System.EventHandler(this.btn_SaveAs_Click);
            // 
            // btn_Print
            // 
            this.btn_Print.BackColor = System.Drawing.SystemColors.Control;
            this.btn_Print.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_Print.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_Print.Location = new System.Drawing.Point(208, 26);
            this.btn_Print.Name = "btn_Print";
            this.btn_Print.Size = new System.Drawing.Size(75, 23);
            this.btn_Print.TabIndex = 10;
            this.btn_Print.Text = "打　印";
            this.btn_Print.UseVisualStyleBackColor = true;
            this.btn_Print.Click += new System.EventHandler(this.btn_Print_Click);
            // 
            // btn_Close
            // 
            this.btn_Close.BackColor = System.Drawing.SystemColors.Control;
            this.btn_Close.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_Close.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_Close.Location = new System.Drawing.Point(367, 24);
            this.btn_Close.Name = "btn_Close";
            this.btn_Close.Size = new System.Drawing.Size(75, 23);
            this.btn_Close.TabIndex = 11;
            this.btn_Close.Text = "关　闭";
            this.btn_Close.UseVisualStyleBackColor = true;
            this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);
            // 
            // torladorGroupBox_Info
            // 
            this.torladorGroupBox_Info.BackColor = System.Drawing.SystemColors.Control;
            this.torladorGroupBox_Info.Controls.Add(this.labInfoDescribe);
            this.torladorGroupBox_Info.Dock = System.Windows.Forms.DockStyle.Fill;
            this.torladorGroupBox_Info.Location = new System.Drawing.Point(0, 0);
            this.torladorGroupBox_Info.Name = "torladorGroupBox_Info";
            this.torladorGroupBox_Info.Size = new System.Drawing.Size(504, 219);
            this.torladorGroupBox_Info.TabIndex = 10;
            this.torladorGroupBox_Info.TabStop = false;
            this.torladorGroupBox_Info.Text = "信息描述";
            // 
            // labInfoDescribe
            // 
            this.labInfoDescribe.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.labInfoDescribe.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labInfoDescribe.ImeMode = System.Windows.Forms.ImeMode.Hangul;
            this.labInfoDescribe.Location = new System.Drawing.Point(3, 17);
            this.labInfoDescribe.Multiline = true;
            this.labInfoDescribe.Name = "labInfoDescribe";
            this.labInfoDescribe.ReadOnly = true;
            this.labInfoDescribe.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.labInfoDescribe.Size = new System.Drawing.Size(498, 199);
            this.labInfoDescribe.TabIndex = 0;
            this.labInfoDescribe.WordWrap = false;
            // 
            // TorladorFormMessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(504, 267);
            this.Controls.Add(this.torladorGroupBox_Info);
            this.Controls.Add(this.torladorGroupBoxOpertion);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TorladorFormMessageBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "信息";
            this.Load += new System.EventHandler(this.torladorFormMessageBox_Load);
            this.torladorGroupBoxOpertion.ResumeLayout(false);
            this.torladorGroupBox_Info.ResumeLayout(false);
            this.torladorGroupBox_Info.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btn_SaveAndAdd;
        private System.Windows.Forms.Button btn_Save;
        private System.Windows.Forms.Button btn_Modify;
        /// <summary>
        /// Docked to the bottom and 48 px tall. All ten buttons are its children, which is why
        /// ShowDialog's x positions are relative to this box.
        /// </summary>
        private System.Windows.Forms.GroupBox torladorGroupBoxOpertion;
        private System.Windows.Forms.Button btn_Print;
        private System.Windows.Forms.Button btn_Close;
        private System.Windows.Forms.Button btn_SaveAs;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_No;
        private System.Windows.Forms.Button btn_Ignore;
        private System.Windows.Forms.Button btn_Yes;
        private System.Windows.Forms.GroupBox torladorGroupBox_Info;
        /// <summary>
        /// A read-only multi-line TextBox with word wrap off. Its Text includes the line-break
        /// prefix from the InfoDescribe setter, so printing and saving both start with an empty
        /// first line for the known info types.
        /// </summary>
        private System.Windows.Forms.TextBox labInfoDescribe;
    }
}
