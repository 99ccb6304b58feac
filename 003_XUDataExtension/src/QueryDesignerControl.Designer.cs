namespace XUDataExtension
{
    partial class QueryDesignerControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupExtraction = new System.Windows.Forms.GroupBox();
            this.panelExtractionError = new System.Windows.Forms.Panel();
            this.tbErrors = new System.Windows.Forms.TextBox();
            this.panelExtractionSelect = new System.Windows.Forms.Panel();
            this.cbxExtraction = new System.Windows.Forms.ComboBox();
            this.btnRefreshExtractions = new System.Windows.Forms.Button();
            this.panelExtraction = new System.Windows.Forms.Panel();
            this.groupOptions = new System.Windows.Forms.GroupBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.tabsOptions = new System.Windows.Forms.TabControl();
            this.tabExtractionParameters = new System.Windows.Forms.TabPage();
            this.gridExtractionParameters = new System.Windows.Forms.DataGridView();
            this.tabConnectionParameters = new System.Windows.Forms.TabPage();
            this.gridConnectionParameters = new System.Windows.Forms.DataGridView();
            this.tabCustomParameters = new System.Windows.Forms.TabPage();
            this.gridCustomParameters = new System.Windows.Forms.DataGridView();
            this.groupPreview = new System.Windows.Forms.GroupBox();
            this.btnRun = new System.Windows.Forms.Button();
            this.gridPreview = new System.Windows.Forms.DataGridView();
            this.btnPreview = new System.Windows.Forms.Button();
            this.lblQueryString = new System.Windows.Forms.Label();
            this.textBoxQueryString = new System.Windows.Forms.TextBox();
            this.panelOptions = new System.Windows.Forms.Panel();
            this.panelPreview = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.toolStripSplitButton1 = new System.Windows.Forms.ToolStripSplitButton();
            this.toolStripSplitButton2 = new System.Windows.Forms.ToolStripSplitButton();
            this.groupExtraction.SuspendLayout();
            this.panelExtractionError.SuspendLayout();
            this.panelExtractionSelect.SuspendLayout();
            this.panelExtraction.SuspendLayout();
            this.groupOptions.SuspendLayout();
            this.tabsOptions.SuspendLayout();
            this.tabExtractionParameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridExtractionParameters)).BeginInit();
            this.tabConnectionParameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridConnectionParameters)).BeginInit();
            this.tabCustomParameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridCustomParameters)).BeginInit();
            this.groupPreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridPreview)).BeginInit();
            this.panelOptions.SuspendLayout();
            this.panelPreview.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupExtraction
            // 
            this.groupExtraction.Controls.Add(this.panelExtractionError);
            this.groupExtraction.Controls.Add(this.panelExtractionSelect);
            this.groupExtraction.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupExtraction.Location = new System.Drawing.Point(6, 0);
            this.groupExtraction.Name = "groupExtraction";
            this.groupExtraction.Size = new System.Drawing.Size(626, 59);
            this.groupExtraction.TabIndex = 0;
            this.groupExtraction.TabStop = false;
            this.groupExtraction.Text = "Select extraction";
            // 
            // panelExtractionError
            // 
            this.panelExtractionError.Controls.Add(this.tbErrors);
            this.panelExtractionError.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelExtractionError.Location = new System.Drawing.Point(3, 48);
            this.panelExtractionError.MaximumSize = new System.Drawing.Size(0, 64);
            this.panelExtractionError.Name = "panelExtractionError";
            this.panelExtractionError.Padding = new System.Windows.Forms.Padding(6);
            this.panelExtractionError.Size = new System.Drawing.Size(620, 8);
            this.panelExtractionError.TabIndex = 5;
            // 
            // tbErrors
            // 
            this.tbErrors.BackColor = System.Drawing.SystemColors.Control;
            this.tbErrors.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbErrors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbErrors.Location = new System.Drawing.Point(6, 6);
            this.tbErrors.Multiline = true;
            this.tbErrors.Name = "tbErrors";
            this.tbErrors.ReadOnly = true;
            this.tbErrors.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbErrors.Size = new System.Drawing.Size(608, 0);
            this.tbErrors.TabIndex = 3;
            // 
            // panelExtractionSelect
            // 
            this.panelExtractionSelect.Controls.Add(this.cbxExtraction);
            this.panelExtractionSelect.Controls.Add(this.btnRefreshExtractions);
            this.panelExtractionSelect.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelExtractionSelect.Location = new System.Drawing.Point(3, 18);
            this.panelExtractionSelect.MinimumSize = new System.Drawing.Size(0, 30);
            this.panelExtractionSelect.Name = "panelExtractionSelect";
            this.panelExtractionSelect.Padding = new System.Windows.Forms.Padding(3);
            this.panelExtractionSelect.Size = new System.Drawing.Size(620, 30);
            this.panelExtractionSelect.TabIndex = 4;
            // 
            // cbxExtraction
            // 
            this.cbxExtraction.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cbxExtraction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxExtraction.FormattingEnabled = true;
            this.cbxExtraction.Location = new System.Drawing.Point(7, 3);
            this.cbxExtraction.Name = "cbxExtraction";
            this.cbxExtraction.Size = new System.Drawing.Size(506, 24);
            this.cbxExtraction.TabIndex = 0;
            this.cbxExtraction.SelectedIndexChanged += new System.EventHandler(this.cbxExtraction_SelectedIndexChanged);
            // 
            // btnRefreshExtractions
            // 
            this.btnRefreshExtractions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRefreshExtractions.Location = new System.Drawing.Point(519, 3);
            this.btnRefreshExtractions.Name = "btnRefreshExtractions";
            this.btnRefreshExtractions.Size = new System.Drawing.Size(94, 23);
            this.btnRefreshExtractions.TabIndex = 2;
            this.btnRefreshExtractions.Text = "Refresh";
            this.btnRefreshExtractions.UseVisualStyleBackColor = true;
            this.btnRefreshExtractions.Click += new System.EventHandler(this.btnRefreshExtractions_Click);
            // 
            // panelExtraction
            // 
            this.panelExtraction.Controls.Add(this.groupExtraction);
            this.panelExtraction.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelExtraction.Location = new System.Drawing.Point(6, 0);
            this.panelExtraction.Name = "panelExtraction";
            this.panelExtraction.Padding = new System.Windows.Forms.Padding(6, 0, 6, 6);
            this.panelExtraction.Size = new System.Drawing.Size(638, 65);
            this.panelExtraction.TabIndex = 0;
            // 
            // groupOptions
            // 
            this.groupOptions.Controls.Add(this.textBox1);
            this.groupOptions.Controls.Add(this.tabsOptions);
            this.groupOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupOptions.Location = new System.Drawing.Point(6, 0);
            this.groupOptions.Name = "groupOptions";
            this.groupOptions.Size = new System.Drawing.Size(626, 240);
            this.groupOptions.TabIndex = 0;
            this.groupOptions.TabStop = false;
            this.groupOptions.Text = "Runtime parameters";
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.textBox1.Location = new System.Drawing.Point(3, 217);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(620, 20);
            this.textBox1.TabIndex = 2;
            this.textBox1.Text = "To restore a parameter to its default value, select any cell on that row and type DEL or BACKSPACE.";
            this.textBox1.WordWrap = false;
            // 
            // tabsOptions
            // 
            this.tabsOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tabsOptions.Controls.Add(this.tabExtractionParameters);
            this.tabsOptions.Controls.Add(this.tabConnectionParameters);
            this.tabsOptions.Controls.Add(this.tabCustomParameters);
            this.tabsOptions.Location = new System.Drawing.Point(3, 18);
            this.tabsOptions.Name = "tabsOptions";
            this.tabsOptions.SelectedIndex = 0;
            this.tabsOptions.Size = new System.Drawing.Size(620, 193);
            this.tabsOptions.TabIndex = 0;
            // 
            // tabExtractionParameters
            // 
            this.tabExtractionParameters.Controls.Add(this.gridExtractionParameters);
            this.tabExtractionParameters.Location = new System.Drawing.Point(4, 25);
            this.tabExtractionParameters.Name = "tabExtractionParameters";
            this.tabExtractionParameters.Size = new System.Drawing.Size(612, 164);
            this.tabExtractionParameters.TabIndex = 0;
            this.tabExtractionParameters.Text = "Extraction";
            this.tabExtractionParameters.UseVisualStyleBackColor = true;
            // 
            // gridExtractionParameters
            // 
            this.gridExtractionParameters.AllowUserToAddRows = false;
            this.gridExtractionParameters.AllowUserToDeleteRows = false;
            this.gridExtractionParameters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridExtractionParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridExtractionParameters.Location = new System.Drawing.Point(0, 0);
            this.gridExtractionParameters.Name = "gridExtractionParameters";
            this.gridExtractionParameters.Size = new System.Drawing.Size(612, 164);
            this.gridExtractionParameters.TabIndex = 1;
            this.gridExtractionParameters.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.gridParameters_CellValidating);
            this.gridExtractionParameters.KeyUp += new System.Windows.Forms.KeyEventHandler(this.gridParameters_KeyUp);
            // 
            // tabConnectionParameters
            // 
            this.tabConnectionParameters.Controls.Add(this.gridConnectionParameters);
            this.tabConnectionParameters.Location = new System.Drawing.Point(4, 25);
            this.tabConnectionParameters.Name = "tabConnectionParameters";
            this.tabConnectionParameters.Size = new System.Drawing.Size(612, 164);
            this.tabConnectionParameters.TabIndex = 2;
            this.tabConnectionParameters.Text = "Source";
            this.tabConnectionParameters.UseVisualStyleBackColor = true;
            // 
            // gridConnectionParameters
            // 
            this.gridConnectionParameters.AllowUserToAddRows = false;
            this.gridConnectionParameters.AllowUserToDeleteRows = false;
            this.gridConnectionParameters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridConnectionParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridConnectionParameters.Location = new System.Drawing.Point(0, 0);
            this.gridConnectionParameters.Name = "gridConnectionParameters";
            this.gridConnectionParameters.Size = new System.Drawing.Size(612, 164);
            this.gridConnectionParameters.TabIndex = 2;
            this.gridConnectionParameters.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.gridParameters_CellValidating);
            this.gridConnectionParameters.KeyUp += new System.Windows.Forms.KeyEventHandler(this.gridParameters_KeyUp);
            // 
            // tabCustomParameters
            // 
            this.tabCustomParameters.Controls.Add(this.gridCustomParameters);
            this.tabCustomParameters.Location = new System.Drawing.Point(4, 25);
            this.tabCustomParameters.Name = "tabCustomParameters";
            this.tabCustomParameters.Size = new System.Drawing.Size(612, 164);
            this.tabCustomParameters.TabIndex = 1;
            this.tabCustomParameters.Text = "Custom";
            this.tabCustomParameters.UseVisualStyleBackColor = true;
            // 
            // gridCustomParameters
            // 
            this.gridCustomParameters.AllowUserToAddRows = false;
            this.gridCustomParameters.AllowUserToDeleteRows = false;
            this.gridCustomParameters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridCustomParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridCustomParameters.Location = new System.Drawing.Point(0, 0);
            this.gridCustomParameters.Name = "gridCustomParameters";
            this.gridCustomParameters.RowTemplate.Height = 24;
            this.gridCustomParameters.Size = new System.Drawing.Size(612, 164);
            this.gridCustomParameters.TabIndex = 0;
            this.gridCustomParameters.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.gridParameters_CellValidating);
            this.gridCustomParameters.KeyUp += new System.Windows.Forms.KeyEventHandler(this.gridParameters_KeyUp);
            // 
            // groupPreview
            // 
            this.groupPreview.Controls.Add(this.btnRun);
            this.groupPreview.Controls.Add(this.gridPreview);
            this.groupPreview.Controls.Add(this.btnPreview);
            this.groupPreview.Controls.Add(this.lblQueryString);
            this.groupPreview.Controls.Add(this.textBoxQueryString);
            this.groupPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupPreview.Location = new System.Drawing.Point(6, 0);
            this.groupPreview.Name = "groupPreview";
            this.groupPreview.Size = new System.Drawing.Size(626, 175);
            this.groupPreview.TabIndex = 0;
            this.groupPreview.TabStop = false;
            this.groupPreview.Text = "Preview";
            // 
            // btnRun
            // 
            this.btnRun.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRun.Location = new System.Drawing.Point(456, 21);
            this.btnRun.Name = "btnRun";
            this.btnRun.Size = new System.Drawing.Size(60, 23);
            this.btnRun.TabIndex = 4;
            this.btnRun.Text = "Run";
            this.btnRun.UseVisualStyleBackColor = true;
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // gridPreview
            // 
            this.gridPreview.AllowUserToAddRows = false;
            this.gridPreview.AllowUserToDeleteRows = false;
            this.gridPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gridPreview.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridPreview.Location = new System.Drawing.Point(10, 49);
            this.gridPreview.Name = "gridPreview";
            this.gridPreview.ReadOnly = true;
            this.gridPreview.RowTemplate.Height = 24;
            this.gridPreview.Size = new System.Drawing.Size(606, 120);
            this.gridPreview.TabIndex = 3;
            // 
            // btnPreview
            // 
            this.btnPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPreview.Location = new System.Drawing.Point(522, 21);
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.Size = new System.Drawing.Size(94, 23);
            this.btnPreview.TabIndex = 2;
            this.btnPreview.Text = "Preview";
            this.btnPreview.UseVisualStyleBackColor = true;
            this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
            // 
            // lblQueryString
            // 
            this.lblQueryString.Location = new System.Drawing.Point(10, 24);
            this.lblQueryString.Name = "lblQueryString";
            this.lblQueryString.Size = new System.Drawing.Size(54, 16);
            this.lblQueryString.TabIndex = 1;
            this.lblQueryString.Text = "Query:";
            // 
            // textBoxQueryString
            // 
            this.textBoxQueryString.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxQueryString.Location = new System.Drawing.Point(70, 21);
            this.textBoxQueryString.Name = "textBoxQueryString";
            this.textBoxQueryString.ReadOnly = true;
            this.textBoxQueryString.Size = new System.Drawing.Size(380, 22);
            this.textBoxQueryString.TabIndex = 0;
            // 
            // panelOptions
            // 
            this.panelOptions.Controls.Add(this.groupOptions);
            this.panelOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelOptions.Location = new System.Drawing.Point(6, 65);
            this.panelOptions.MinimumSize = new System.Drawing.Size(0, 100);
            this.panelOptions.Name = "panelOptions";
            this.panelOptions.Padding = new System.Windows.Forms.Padding(6, 0, 6, 6);
            this.panelOptions.Size = new System.Drawing.Size(638, 246);
            this.panelOptions.TabIndex = 1;
            // 
            // panelPreview
            // 
            this.panelPreview.Controls.Add(this.groupPreview);
            this.panelPreview.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelPreview.Location = new System.Drawing.Point(6, 314);
            this.panelPreview.MinimumSize = new System.Drawing.Size(0, 100);
            this.panelPreview.Name = "panelPreview";
            this.panelPreview.Padding = new System.Windows.Forms.Padding(6, 0, 6, 6);
            this.panelPreview.Size = new System.Drawing.Size(638, 181);
            this.panelPreview.TabIndex = 3;
            // 
            // splitter1
            // 
            this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Location = new System.Drawing.Point(6, 311);
            this.splitter1.MinExtra = 100;
            this.splitter1.MinSize = 100;
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(638, 3);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // toolStripSplitButton1
            // 
            this.toolStripSplitButton1.Name = "toolStripSplitButton1";
            this.toolStripSplitButton1.Size = new System.Drawing.Size(23, 23);
            this.toolStripSplitButton1.Text = "toolStripSplitButton1";
            // 
            // toolStripSplitButton2
            // 
            this.toolStripSplitButton2.Name = "toolStripSplitButton2";
            this.toolStripSplitButton2.Size = new System.Drawing.Size(23, 23);
            this.toolStripSplitButton2.Text = "toolStripSplitButton2";
            // 
            // QueryDesignerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panelOptions);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panelPreview);
            this.Controls.Add(this.panelExtraction);
            this.MinimumSize = new System.Drawing.Size(0, 360);
            this.Name = "QueryDesignerControl";
            this.Padding = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.Size = new System.Drawing.Size(650, 495);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.QueryDesignerControl_Paint);
            this.Resize += new System.EventHandler(this.QueryDesignerControl_Resize);
            this.groupExtraction.ResumeLayout(false);
            this.panelExtractionError.ResumeLayout(false);
            this.panelExtractionError.PerformLayout();
            this.panelExtractionSelect.ResumeLayout(false);
            this.panelExtraction.ResumeLayout(false);
            this.groupOptions.ResumeLayout(false);
            this.groupOptions.PerformLayout();
            this.tabsOptions.ResumeLayout(false);
            this.tabExtractionParameters.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridExtractionParameters)).EndInit();
            this.tabConnectionParameters.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridConnectionParameters)).EndInit();
            this.tabCustomParameters.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridCustomParameters)).EndInit();
            this.groupPreview.ResumeLayout(false);
            this.groupPreview.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridPreview)).EndInit();
            this.panelOptions.ResumeLayout(false);
            this.panelPreview.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnRun;
        private System.Windows.Forms.ToolStripSplitButton toolStripSplitButton1;
        private System.Windows.Forms.ToolStripSplitButton toolStripSplitButton2;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Panel panelExtractionError;
        private System.Windows.Forms.Panel panelExtractionSelect;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel panelOptions;
        private System.Windows.Forms.Panel panelPreview;
        private System.Windows.Forms.Panel panelExtraction;
        private System.Windows.Forms.DataGridView gridCustomParameters;
        private System.Windows.Forms.DataGridView gridPreview;
        private System.Windows.Forms.TextBox tbErrors;
        private System.Windows.Forms.Button btnPreview;
        private System.Windows.Forms.DataGridView gridConnectionParameters;
        private System.Windows.Forms.DataGridView gridExtractionParameters;
        private System.Windows.Forms.TabPage tabConnectionParameters;
        private System.Windows.Forms.TabControl tabsOptions;
        private System.Windows.Forms.TabPage tabExtractionParameters;
        private System.Windows.Forms.TabPage tabCustomParameters;
        private System.Windows.Forms.Label lblQueryString;
        private System.Windows.Forms.TextBox textBoxQueryString;
        private System.Windows.Forms.GroupBox groupOptions;
        private System.Windows.Forms.GroupBox groupPreview;
        private System.Windows.Forms.Button btnRefreshExtractions;
        private System.Windows.Forms.ComboBox cbxExtraction;
        private System.Windows.Forms.GroupBox groupExtraction;
    }
}
