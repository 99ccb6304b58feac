using System.Windows.Forms;

namespace XUDataExtension
{
    partial class DynamicParameterValuesForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            lblInfo = new Label();
            panel1 = new Panel();
            btnCancel = new Button();
            btnOk = new Button();
            panel2 = new Panel();
            grid = new DataGridView();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)grid).BeginInit();
            SuspendLayout();
            // 
            // lblInfo
            // 
            lblInfo.Dock = DockStyle.Top;
            lblInfo.Location = new System.Drawing.Point(8, 8);
            lblInfo.Name = "lblInfo";
            lblInfo.Size = new System.Drawing.Size(603, 17);
            lblInfo.TabIndex = 0;
            lblInfo.Text = "Please provide values for these query parameters variables:";
            // 
            // panel1
            // 
            panel1.Controls.Add(btnCancel);
            panel1.Controls.Add(btnOk);
            panel1.Dock = DockStyle.Bottom;
            panel1.Location = new System.Drawing.Point(8, 346);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(603, 34);
            panel1.TabIndex = 2;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Dock = DockStyle.Left;
            btnCancel.Location = new System.Drawing.Point(0, 0);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(110, 34);
            btnCancel.TabIndex = 1;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnOk
            // 
            btnOk.Dock = DockStyle.Right;
            btnOk.Location = new System.Drawing.Point(493, 0);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(110, 34);
            btnOk.TabIndex = 0;
            btnOk.Text = "Run query";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += btnOk_Click;
            // 
            // panel2
            // 
            panel2.Controls.Add(grid);
            panel2.Dock = DockStyle.Fill;
            panel2.Location = new System.Drawing.Point(8, 25);
            panel2.Name = "panel2";
            panel2.Padding = new Padding(0, 8, 0, 8);
            panel2.Size = new System.Drawing.Size(603, 321);
            panel2.TabIndex = 3;
            // 
            // grid
            // 
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            grid.Dock = DockStyle.Fill;
            grid.Location = new System.Drawing.Point(0, 8);
            grid.MultiSelect = false;
            grid.Name = "grid";
            grid.RowTemplate.Height = 24;
            grid.Size = new System.Drawing.Size(603, 305);
            grid.TabIndex = 0;
            grid.CellValidating += grid_CellValidating;
            grid.CellValueChanged += grid_CellValueChanged;
            // 
            // DynamicParameterValuesForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(619, 388);
            Controls.Add(panel2);
            Controls.Add(panel1);
            Controls.Add(lblInfo);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DynamicParameterValuesForm";
            Padding = new Padding(8);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Provide parameter variable values";
            Shown += WindowResizeListener;
            ResizeEnd += WindowResizeListener;
            panel1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)grid).EndInit();
            ResumeLayout(false);
        }
    }
}
