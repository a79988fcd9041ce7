/*
 * Edits one rectangle-matrix step in a window with two links, a grid of cells and an image view.
 * On load it takes the step from ModuleObjBase, shows its image link and followed-pose link, then
 * calls the step's GetImage and LoadFrom. Clicking a grid row copies that cell's position and
 * half-lengths into the step's selection fields, which the array dialog opened by 阵列 then uses.
 * LoadVariable rebuilds the grid from setmatrix, and GenRem adds and shows rectangles; other code
 * reaches both through the static Instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Kintai.VisionCore.TriggerModuleObj;
using Controls;
using ViewWindow;

namespace ZenviNo
{
    public class UI_Rematrix : UI_Basewin
    {
        /// <summary>
        /// Set by each constructor and never cleared on close, so a caller must check IsDisposed
        /// before reusing it, as the main window's Edit does.
        /// </summary>
        private static UI_Rematrix m_instance;
        /// <summary>
        /// Assigned only in Load, so every handler, LoadVariable and GenRem need the form to have
        /// loaded first.
        /// </summary>
        Rematrix rematrix;
        private System.ComponentModel.IContainer components = null;
        #region    构造函数
        public UI_Rematrix()
        {
            InitializeComponent();
            m_instance = this;
        }
        public static UI_Rematrix Instance
        {
            get { return m_instance; }
        }
        #endregion

        private void UI_Rematrix_Load(object sender, EventArgs e)
        {
            // ModuleObjBase must be set to a Rematrix before the form is shown; any other step
            // type throws InvalidCastException here.
            rematrix = (Rematrix)ModuleObjBase;
            // Setting Text from code raises no LinkSet, so these two lines fetch nothing
            // themselves; the GetImage call below does the fetch.
            linkControls1.Text = rematrix.Linkstring;
            linkControls2.Text = rematrix.Linkstring0;
            rematrix.GetImage();
            rematrix.LoadFrom();
        }

        private void linkControls1_LinkSet(object sender, EventArgs e)
        {
            // LinkSet fires when the user commits a drop-down choice or presses Enter, so the step
            // refetches right after each link change.
            rematrix.Linkstring = linkControls1.Text;
            rematrix.GetImage();
        }

        private void linkControls2_LinkSet(object sender, EventArgs e)
        {
            rematrix.Linkstring0 = linkControls2.Text;
            rematrix.GetImage();
        }

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // The selected cell is where the next array starts.
            if (e.RowIndex < 0) return;
            // RowIndex indexes setmatrix directly, so grid rows must stay in setmatrix order, as
            // LoadVariable keeps them; the clicked column does not matter.
            matrix cell = rematrix.setmatrix[e.RowIndex];
            rematrix.Selectindex = e.RowIndex;
            rematrix.SelectRow = cell.X_code;
            rematrix.SelectCol = cell.Y_code;
            rematrix.SelectLen1 = cell.Length1;
            rematrix.SelectLen2 = cell.Length2;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Modal: this handler returns only after the dialog closes, and the dialog edits this
            // same step object.
            new UI_Array { ModuleObjBase = rematrix }.ShowDialog(this);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            rematrix.DataUp();
        }

        internal void LoadVariable(int variableType = 1)
        {
            try
            {
                // Clearing first keeps grid row i matched to setmatrix[i]; if an exception is
                // caught, the rows already added stay.
                dataGridView1.Rows.Clear();
                for (int i = 0; i < rematrix.setmatrix.Count; i++)
                {
                    int a = dataGridView1.Rows.Add();
                    dataGridView1.Rows[a].Cells[0].Value = rematrix.setmatrix[i].Index;
                    dataGridView1.Rows[a].Cells[1].Value = rematrix.setmatrix[i].X_code;
                    dataGridView1.Rows[a].Cells[2].Value = rematrix.setmatrix[i].Y_code;
                    dataGridView1.Rows[a].Cells[3].Value = rematrix.setmatrix[i].Length1;
                    dataGridView1.Rows[a].Cells[4].Value = rematrix.setmatrix[i].Length2;
                }
            }
            catch (Exception ex)
            {
                Log.SaveError(ex);
            }
        }

        /// <summary>
        /// Adds a rectangle of the selected size for each point to the step's regions and shows them.
        /// </summary>
        internal void GenRem(List<(double X, double Y)> points)
        {
            for (int i = 0; i < points.Count; i++)
            {
                // Phi is 0, so length1 runs along the column axis: a point (110, 70) with
                // SelectLen1 20 gives a rectangle centred at row 110 spanning columns 50 to 90.
                hWindow_Final1.viewWindow.genRect2(points[i].X, points[i].Y, 0, rematrix.SelectLen1, rematrix.SelectLen2, ref rematrix.L_regions);
            }
            // genRect2 appends to L_regions and never clears it, so a second call with the same
            // points draws duplicates.
            hWindow_Final1.viewWindow.displayROI(rematrix.L_regions);
        }

        protected override void Dispose(bool disposing)
        {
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
            panel1 = new System.Windows.Forms.Panel();
            label1 = new System.Windows.Forms.Label();
            linkControls1 = new LinkControls();
            label2 = new System.Windows.Forms.Label();
            linkControls2 = new LinkControls();
            button1 = new System.Windows.Forms.Button();
            button2 = new System.Windows.Forms.Button();
            dataGridView1 = new System.Windows.Forms.DataGridView();
            Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            hWindow_Final1 = new HWindow_Final();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridView1).BeginInit();
            SuspendLayout();
            // 
            // lbl_title
            // 
            lbl_title.Size = new System.Drawing.Size(56, 17);
            lbl_title.Text = "矩形矩阵";
            // 
            // panel1
            // 
            panel1.BackColor = System.Drawing.Color.White;
            panel1.Controls.Add(label1);
            panel1.Controls.Add(linkControls1);
            panel1.Controls.Add(label2);
            panel1.Controls.Add(linkControls2);
            panel1.Controls.Add(button1);
            panel1.Controls.Add(button2);
            panel1.Controls.Add(dataGridView1);
            panel1.Location = new System.Drawing.Point(3, 24);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(408, 560);
            panel1.TabIndex = 0;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(5, 12);
            label1.Name = "label1";
            label1.Text = "输入图像：";
            // 
            // linkControls1
            // 
            linkControls1.DataType = DataType.Himage;
            linkControls1.Location = new System.Drawing.Point(80, 8);
            linkControls1.Name = "linkControls1";
            linkControls1.Size = new System.Drawing.Size(318, 24);
            linkControls1.TabIndex = 1;
            linkControls1.LinkSet += linkControls1_LinkSet;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(5, 46);
            label2.Name = "label2";
            label2.Text = "跟随位置：";
            // 
            // linkControls2
            // 
            linkControls2.DataType = DataType.Pose;
            linkControls2.Location = new System.Drawing.Point(80, 42);
            linkControls2.Name = "linkControls2";
            linkControls2.Size = new System.Drawing.Size(318, 24);
            linkControls2.TabIndex = 2;
            linkControls2.LinkSet += linkControls2_LinkSet;
            // 
            // button1
            // 
            button1.Location = new System.Drawing.Point(7, 76);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(190, 28);
            button1.TabIndex = 3;
            button1.Text = "阵列";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;
            // 
            // button2
            // 
            button2.Location = new System.Drawing.Point(208, 76);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(190, 28);
            button2.TabIndex = 4;
            button2.Text = "更新基准";
            button2.UseVisualStyleBackColor = true;
            button2.Click += button2_Click;
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.BackgroundColor = System.Drawing.Color.White;
            dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { Column1, Column2, Column3, Column4, Column5 });
            dataGridView1.Location = new System.Drawing.Point(0, 114);
            dataGridView1.MultiSelect = false;
            dataGridView1.Name = "dataGridView1";
            dataGridView1.ReadOnly = true;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.Size = new System.Drawing.Size(408, 446);
            dataGridView1.TabIndex = 5;
            dataGridView1.CellClick += dataGridView1_CellClick;
            // 
            // Column1
            // 
            Column1.HeaderText = "NO.";
            Column1.Name = "Column1";
            Column1.Width = 58;
            // 
            // Column2
            // 
            Column2.HeaderText = "X";
            Column2.Name = "Column2";
            Column2.Width = 85;
            // 
            // Column3
            // 
            Column3.HeaderText = "Y";
            Column3.Name = "Column3";
            Column3.Width = 85;
            // 
            // Column4
            // 
            Column4.HeaderText = "L1";
            Column4.Name = "Column4";
            Column4.Width = 85;
            // 
            // Column5
            // 
            Column5.HeaderText = "L2";
            Column5.Name = "Column5";
            Column5.Width = 85;
            // 
            // hWindow_Final1
            // 
            hWindow_Final1.Location = new System.Drawing.Point(414, 24);
            hWindow_Final1.Name = "hWindow_Final1";
            hWindow_Final1.Size = new System.Drawing.Size(580, 560);
            hWindow_Final1.TabIndex = 6;
            // 
            // UI_Rematrix
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(60, 60, 60);
            ClientSize = new System.Drawing.Size(997, 587);
            Controls.Add(panel1);
            Controls.Add(hWindow_Final1);
            Name = "UI_Rematrix";
            Text = "UI_Rematrix";
            Load += UI_Rematrix_Load;
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridView1).EndInit();
            ResumeLayout(false);
        }
        #endregion
        private Panel panel1;
        private Label label1;
        private Label label2;
        private Button button1;
        private Button button2;
        /// <summary>
        /// Public so other windows and the tests can read the rows.
        /// </summary>
        public DataGridView dataGridView1;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;
        private DataGridViewTextBoxColumn Column4;
        private DataGridViewTextBoxColumn Column5;
        public LinkControls linkControls1;
        public LinkControls linkControls2;
        public HWindow_Final hWindow_Final1;
    }
}
