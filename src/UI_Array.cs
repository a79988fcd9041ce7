/*
 * Edits a grid of points (row count, column count, row and column spacing) held on a Rematrix
 * module, previews it in a table, and appends the points to the module's setmatrix list. On load,
 * ModuleObjBase is cast to Rematrix and its values fill four spin boxes, whose change handlers
 * write edits straight back to the module. The execute button builds resultMatrix from the
 * module's SelectRow/SelectCol start point and shows it through Variable. The confirm button
 * appends those points, refreshes UI_Rematrix and closes, so confirming before generating passes
 * an empty list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Kintai.VisionCore.TriggerModuleObj;
using Controls;

namespace ZenviNo
{
    public class UI_Array : UI_Basewin
    {
        /// <summary>
        /// Set by each constructor, so Instance returns the most recently created form.
        /// </summary>
        private static UI_Array m_instance;
        /// <summary>
        /// Last generated grid, shared by the execute and confirm buttons; empty until execute is
        /// pressed.
        /// </summary>
        List<(double X, double Y)> resultMatrix = new List<(double, double)>();
        Rematrix rematrix;
        /// <summary>
        /// False while Variable rebuilds the table and true once a fill completes.
        /// </summary>
        bool enable = false;
        private System.ComponentModel.IContainer components = null;
        #region    构造函数
        public UI_Array()
        {
            InitializeComponent();
            m_instance = this;
        }
        public static UI_Array Instance
        {
            get { return m_instance; }
        }
        #endregion

        private void button2_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void button4_Click(object sender, EventArgs e)
        {
            // The spin-box values are already in rematrix through the ValueChanged handlers, so
            // only the module is read here.
            resultMatrix = GenerateMatrix(rematrix.SelectRow, rematrix.SelectCol, rematrix.RArraylen, rematrix.CArraylen, rematrix.rowOffset, rematrix.colOffset);
            Variable(1);
        }
    
        private void cNumericUpDown1_ValueChanged(double value)
        {
            // The cast truncates, but DecimalPlaces is 0, so whole numbers arrive.
            rematrix.RArraylen = (int)value;
        }

        private void UI_Array_Load(object sender, EventArgs e)
        {//初始化设置

            // rematrix must be set before the spin boxes are loaded, because their ValueChanged
            // handlers write through it.
            rematrix = (Rematrix)ModuleObjBase;
            cNumericUpDown1.Value = rematrix.RArraylen;
            cNumericUpDown2.Value = rematrix.CArraylen;
            cNumericUpDown3.Value = rematrix.rowOffset;
            cNumericUpDown4.Value = rematrix.colOffset;
        }
       
        private void cNumericUpDown2_ValueChanged(double value)
        {
            rematrix.CArraylen = (int)value;
        }
        private void cNumericUpDown3_ValueChanged(double value)
        {
            rematrix.rowOffset = (int)value;
        }

        private void cNumericUpDown4_ValueChanged(double value)
        {
            rematrix.colOffset = (int)value;
        }

        /// <summary>
        /// Row-major: i moves X by rowIncrement, j moves Y by colIncrement. For example, start
        /// (5,7), 2 rows, 2 cols and increments 10 and 20 give (5,7), (5,27), (15,7), (15,27). Zero
        /// rows or columns yields an empty list.
        /// </summary>
        static List<(double X, double Y)> GenerateMatrix(double startX, double startY, int rows, int cols, int rowIncrement, int colIncrement)
        {
            List<(double X, double Y)> resultMatrix = new List<(double X, double Y)>();
            // 生成矩阵的双重循环
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    double x = startX + i * rowIncrement;
                    double y = startY + j * colIncrement;
                    resultMatrix.Add((x, y));
                }
            }
    
            return resultMatrix;
        }

        /// <summary>
        /// Rebuilds the table from resultMatrix: index, X, Y, then the module's SelectLen1 and
        /// SelectLen2, which are the same on every row. An exception is logged and leaves the table
        /// partly filled with enable false.
        /// </summary>
        internal void Variable(int variableType = 1)
        {
            try
            {
                enable = false;
                dataGridView1.Rows.Clear();
                // 显示结果
                for (int i = 0; i < resultMatrix.Count; i++)
                {
                    int a = dataGridView1.Rows.Add();
                    dataGridView1.Rows[a].Cells[0].Value = i;
                    dataGridView1.Rows[a].Cells[1].Value = resultMatrix[i].X;
                    dataGridView1.Rows[a].Cells[2].Value = resultMatrix[i].Y;
                    dataGridView1.Rows[a].Cells[3].Value = rematrix.SelectLen1;
                    dataGridView1.Rows[a].Cells[4].Value = rematrix.SelectLen2;
                }
                enable = true;
            }
            catch (Exception ex)
            {
                Log.SaveError(ex);
            }
        }


        #region 添加拍照点位按钮
        private void button3_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < resultMatrix.Count; i++)
            {
                // Created on first use so a module without saved points can still take new ones.
                if (rematrix.setmatrix == null) rematrix.setmatrix = new List<matrix>();
                // The index is the list's count before the add, so new points continue the
                // numbering: 3 existing points plus 4 new ones get 3 to 6.
                rematrix.setmatrix.Add(new matrix(rematrix.setmatrix.Count, resultMatrix[i].X, resultMatrix[i].Y, rematrix.SelectLen1, rematrix.SelectLen2));
            }
            // Needs the UI_Rematrix form to exist, since its static Instance is used to reload and
            // regenerate after the points are added.
            UI_Rematrix.Instance.LoadVariable(1);
            UI_Rematrix.Instance.GenRem(resultMatrix);
            Close();
        }
        #endregion

        /// <summary>
        /// Disposes components when present, then lets the base form release its controls.
        /// </summary>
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
            panel2 = new System.Windows.Forms.Panel();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            panel3 = new System.Windows.Forms.Panel();
            panel11 = new System.Windows.Forms.Panel();
            label6 = new System.Windows.Forms.Label();
            button4 = new System.Windows.Forms.Button();
            label5 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            cNumericUpDown4 = new CNumericUpDown();
            cNumericUpDown3 = new CNumericUpDown();
            dataGridView1 = new System.Windows.Forms.DataGridView();
            Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Column9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            cNumericUpDown2 = new CNumericUpDown();
            cNumericUpDown1 = new CNumericUpDown();
            label3 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            panel10 = new System.Windows.Forms.Panel();
            label1 = new System.Windows.Forms.Label();
            panel4 = new System.Windows.Forms.Panel();
            button3 = new System.Windows.Forms.Button();
            button2 = new System.Windows.Forms.Button();
            panel5 = new System.Windows.Forms.Panel();
            panel2.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            panel3.SuspendLayout();
            panel11.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridView1).BeginInit();
            panel10.SuspendLayout();
            panel4.SuspendLayout();
            SuspendLayout();
            // 
            // lbl_title
            // 
            lbl_title.Size = new System.Drawing.Size(56, 17);
            lbl_title.Text = "阵列设置";
            // 
            // panel2
            // 
            panel2.BackColor = System.Drawing.Color.White;
            panel2.Controls.Add(tableLayoutPanel1);
            panel2.Location = new System.Drawing.Point(3, 24);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(408, 492);
            panel2.TabIndex = 5;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel1.Controls.Add(panel3, 0, 0);
            tableLayoutPanel1.Controls.Add(panel4, 0, 1);
            tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 88.61789F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 11.38211F));
            tableLayoutPanel1.Size = new System.Drawing.Size(408, 492);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // panel3
            // 
            panel3.Controls.Add(panel11);
            panel3.Controls.Add(button4);
            panel3.Controls.Add(label5);
            panel3.Controls.Add(label4);
            panel3.Controls.Add(cNumericUpDown4);
            panel3.Controls.Add(cNumericUpDown3);
            panel3.Controls.Add(dataGridView1);
            panel3.Controls.Add(cNumericUpDown2);
            panel3.Controls.Add(cNumericUpDown1);
            panel3.Controls.Add(label3);
            panel3.Controls.Add(label2);
            panel3.Controls.Add(panel10);
            panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            panel3.Location = new System.Drawing.Point(3, 3);
            panel3.Name = "panel3";
            panel3.Size = new System.Drawing.Size(402, 430);
            panel3.TabIndex = 0;
            // 
            // panel11
            // 
            panel11.BackColor = System.Drawing.Color.FromArgb(60, 60, 60);
            panel11.Controls.Add(label6);
            panel11.Location = new System.Drawing.Point(3, 129);
            panel11.Name = "panel11";
            panel11.Size = new System.Drawing.Size(399, 24);
            panel11.TabIndex = 268;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.ForeColor = System.Drawing.Color.White;
            label6.Location = new System.Drawing.Point(10, 6);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(53, 12);
            label6.TabIndex = 0;
            label6.Text = "仿射坐标";
            // 
            // button4
            // 
            button4.Location = new System.Drawing.Point(7, 98);
            button4.Name = "button4";
            button4.Size = new System.Drawing.Size(384, 23);
            button4.TabIndex = 267;
            button4.Text = "确认执行";
            button4.UseVisualStyleBackColor = true;
            button4.Click += button4_Click;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(202, 75);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(41, 12);
            label5.TabIndex = 266;
            label5.Text = "距离：";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(5, 75);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(41, 12);
            label4.TabIndex = 265;
            label4.Text = "距离：";
            // 
            // cNumericUpDown4
            // 
            cNumericUpDown4.BackColor = System.Drawing.Color.White;
            cNumericUpDown4.DecimalPlaces = 0;
            cNumericUpDown4.Font = new System.Drawing.Font("微软雅黑", 9F);
            cNumericUpDown4.Incremeent = new decimal(new int[] { 1, 0, 0, 0 });
            cNumericUpDown4.Location = new System.Drawing.Point(250, 65);
            cNumericUpDown4.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            cNumericUpDown4.MaximumSize = new System.Drawing.Size(300, 26);
            cNumericUpDown4.MaxValue = new decimal(new int[] { 1000, 0, 0, 0 });
            cNumericUpDown4.MinimumSize = new System.Drawing.Size(50, 26);
            cNumericUpDown4.MinValue = new decimal(new int[] { 0, 0, 0, 0 });
            cNumericUpDown4.Name = "cNumericUpDown4";
            cNumericUpDown4.Size = new System.Drawing.Size(140, 26);
            cNumericUpDown4.TabIndex = 264;
            cNumericUpDown4.Value = 10D;
            cNumericUpDown4.ValueChanged += cNumericUpDown4_ValueChanged;
            // 
            // cNumericUpDown3
            // 
            cNumericUpDown3.BackColor = System.Drawing.Color.White;
            cNumericUpDown3.DecimalPlaces = 0;
            cNumericUpDown3.Font = new System.Drawing.Font("微软雅黑", 9F);
            cNumericUpDown3.Incremeent = new decimal(new int[] { 1, 0, 0, 0 });
            cNumericUpDown3.Location = new System.Drawing.Point(43, 65);
            cNumericUpDown3.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            cNumericUpDown3.MaximumSize = new System.Drawing.Size(300, 26);
            cNumericUpDown3.MaxValue = new decimal(new int[] { 1000, 0, 0, 0 });
            cNumericUpDown3.MinimumSize = new System.Drawing.Size(50, 26);
            cNumericUpDown3.MinValue = new decimal(new int[] { 0, 0, 0, 0 });
            cNumericUpDown3.Name = "cNumericUpDown3";
            cNumericUpDown3.Size = new System.Drawing.Size(140, 26);
            cNumericUpDown3.TabIndex = 263;
            cNumericUpDown3.Value = 10D;
            cNumericUpDown3.ValueChanged += cNumericUpDown3_ValueChanged;
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.AllowUserToResizeColumns = false;
            dataGridView1.AllowUserToResizeRows = false;
            dataGridView1.BackgroundColor = System.Drawing.Color.White;
            dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { Column6, Column9, Column1, Column2, Column3 });
            dataGridView1.Dock = System.Windows.Forms.DockStyle.Bottom;
            dataGridView1.Location = new System.Drawing.Point(0, 159);
            dataGridView1.MultiSelect = false;
            dataGridView1.Name = "dataGridView1";
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.RowTemplate.Height = 23;
            dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.Size = new System.Drawing.Size(402, 271);
            dataGridView1.TabIndex = 262;
            // 
            // Column6
            // 
            Column6.HeaderText = "NO.";
            Column6.Name = "Column6";
            Column6.Width = 58;
            // 
            // Column9
            // 
            Column9.HeaderText = "X1";
            Column9.Name = "Column9";
            Column9.Width = 85;
            // 
            // Column1
            // 
            Column1.HeaderText = "X2";
            Column1.Name = "Column1";
            Column1.Width = 85;
            // 
            // Column2
            // 
            Column2.HeaderText = "L1";
            Column2.Name = "Column2";
            Column2.Width = 85;
            // 
            // Column3
            // 
            Column3.HeaderText = "L2";
            Column3.Name = "Column3";
            Column3.Width = 85;
            // 
            // cNumericUpDown2
            // 
            cNumericUpDown2.BackColor = System.Drawing.Color.White;
            cNumericUpDown2.DecimalPlaces = 0;
            cNumericUpDown2.Font = new System.Drawing.Font("微软雅黑", 9F);
            cNumericUpDown2.Incremeent = new decimal(new int[] { 1, 0, 0, 0 });
            cNumericUpDown2.Location = new System.Drawing.Point(250, 31);
            cNumericUpDown2.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            cNumericUpDown2.MaximumSize = new System.Drawing.Size(300, 26);
            cNumericUpDown2.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
            cNumericUpDown2.MinimumSize = new System.Drawing.Size(50, 26);
            cNumericUpDown2.MinValue = new decimal(new int[] { 0, 0, 0, 0 });
            cNumericUpDown2.Name = "cNumericUpDown2";
            cNumericUpDown2.Size = new System.Drawing.Size(140, 26);
            cNumericUpDown2.TabIndex = 20;
            cNumericUpDown2.Value = 2D;
            cNumericUpDown2.ValueChanged += cNumericUpDown2_ValueChanged;
            // 
            // cNumericUpDown1
            // 
            cNumericUpDown1.BackColor = System.Drawing.Color.White;
            cNumericUpDown1.DecimalPlaces = 0;
            cNumericUpDown1.Font = new System.Drawing.Font("微软雅黑", 9F);
            cNumericUpDown1.Incremeent = new decimal(new int[] { 1, 0, 0, 0 });
            cNumericUpDown1.Location = new System.Drawing.Point(43, 31);
            cNumericUpDown1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            cNumericUpDown1.MaximumSize = new System.Drawing.Size(300, 26);
            cNumericUpDown1.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
            cNumericUpDown1.MinimumSize = new System.Drawing.Size(50, 26);
            cNumericUpDown1.MinValue = new decimal(new int[] { 0, 0, 0, 0 });
            cNumericUpDown1.Name = "cNumericUpDown1";
            cNumericUpDown1.Size = new System.Drawing.Size(140, 26);
            cNumericUpDown1.TabIndex = 19;
            cNumericUpDown1.Value = 2D;
            cNumericUpDown1.ValueChanged += cNumericUpDown1_ValueChanged;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(202, 38);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(41, 12);
            label3.TabIndex = 18;
            label3.Text = "列数：";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(5, 37);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(41, 12);
            label2.TabIndex = 17;
            label2.Text = "行数：";
            // 
            // panel10
            // 
            panel10.BackColor = System.Drawing.Color.FromArgb(60, 60, 60);
            panel10.Controls.Add(label1);
            panel10.Dock = System.Windows.Forms.DockStyle.Top;
            panel10.Location = new System.Drawing.Point(0, 0);
            panel10.Name = "panel10";
            panel10.Size = new System.Drawing.Size(402, 24);
            panel10.TabIndex = 16;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.ForeColor = System.Drawing.Color.White;
            label1.Location = new System.Drawing.Point(10, 6);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(77, 12);
            label1.TabIndex = 0;
            label1.Text = "仿射行列设置";
            // 
            // panel4
            // 
            panel4.Controls.Add(button3);
            panel4.Controls.Add(button2);
            panel4.Controls.Add(panel5);
            panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            panel4.Location = new System.Drawing.Point(3, 439);
            panel4.Name = "panel4";
            panel4.Size = new System.Drawing.Size(402, 50);
            panel4.TabIndex = 1;
            // 
            // button3
            // 
            button3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            button3.Location = new System.Drawing.Point(212, 8);
            button3.Name = "button3";
            button3.Size = new System.Drawing.Size(85, 36);
            button3.TabIndex = 2;
            button3.Text = "确认";
            button3.UseVisualStyleBackColor = true;
            button3.Click += button3_Click;
            // 
            // button2
            // 
            button2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            button2.Location = new System.Drawing.Point(303, 8);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(85, 36);
            button2.TabIndex = 1;
            button2.Text = "取消";
            button2.UseVisualStyleBackColor = true;
            button2.Click += button2_Click;
            // 
            // panel5
            // 
            panel5.BackColor = System.Drawing.Color.FromArgb(60, 60, 60);
            panel5.Dock = System.Windows.Forms.DockStyle.Top;
            panel5.Location = new System.Drawing.Point(0, 0);
            panel5.Name = "panel5";
            panel5.Size = new System.Drawing.Size(402, 1);
            panel5.TabIndex = 0;
            // 
            // UI_Array
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(60, 60, 60);
            ClientSize = new System.Drawing.Size(414, 517);
            Controls.Add(panel2);
            Name = "UI_Array";
            Text = "UI_Array";
            Load += UI_Array_Load;
            Controls.SetChildIndex(panel2, 0);
            panel2.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            panel11.ResumeLayout(false);
            panel11.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridView1).EndInit();
            panel10.ResumeLayout(false);
            panel10.PerformLayout();
            panel4.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
        private Panel panel2;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel3;
        private Panel panel4;
        private Button button3;
        private Button button2;
        private Panel panel5;
        public DataGridView dataGridView1;
        private DataGridViewTextBoxColumn Column6;
        private DataGridViewTextBoxColumn Column9;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;
        private Controls.CNumericUpDown cNumericUpDown2;
        private Controls.CNumericUpDown cNumericUpDown1;
        private Label label3;
        private Label label2;
        private Panel panel10;
        private Label label1;
        private Panel panel11;
        private Label label6;
        private Button button4;
        private Label label5;
        private Label label4;
        private CNumericUpDown cNumericUpDown4;
        private CNumericUpDown cNumericUpDown3;
    }
}
