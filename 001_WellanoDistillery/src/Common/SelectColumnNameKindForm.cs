/*
 * A WinForms user control that lets the user pick a column name style from a drop-down and writes
 * the choice into a shared settings object. Initialize must be called first: it keeps the
 * settings, fills the list with the enum's names and selects the current value. Each committed
 * user choice then casts the list index back to the enum.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Wellano.Extractors.Common;
using Wellano.Distillery.Destinations;

namespace Wellano.Distillery.Common
{
	public class SelectColumnNameKindForm : UserControl
	{
		private System.ComponentModel.IContainer components = null;
		private DestinationSettings destinationSettings;
		private System.Windows.Forms.GroupBox gbBColumnNameKind;
		private System.Windows.Forms.ComboBox cbbColumnNameStyle;

		public SelectColumnNameKindForm()
		{
			InitializeComponent();
		}

		public void Initialize(DestinationSettings newDestinationSettings)
		{
			// Rejecting null here lets the selection handler use the settings without a check.
			destinationSettings = newDestinationSettings ?? throw new ArgumentNullException(nameof(newDestinationSettings));
			var names = Enum.GetNames(typeof(ColumnNameStyle));
			cbbColumnNameStyle.DataSource = names;
			// A stored value of zero or less selects the first entry; any other value is used
			// directly as the list index.
			cbbColumnNameStyle.SelectedIndex = (int)destinationSettings.ColumnNameKind > 0 ? (int)destinationSettings.ColumnNameKind : 0;

		}

		/// <summary>
		/// WinForms raises this only for user choices, so setting SelectedIndex in Initialize does
		/// not write back.
		/// </summary>
		private void cbbColumnNameStyle_SelectionChangeCommitted(object sender, EventArgs e)
		{
			destinationSettings.ColumnNameKind = (ColumnNameStyle)cbbColumnNameStyle.SelectedIndex;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.gbBColumnNameKind = new System.Windows.Forms.GroupBox();
			this.cbbColumnNameStyle = new System.Windows.Forms.ComboBox();
			this.gbBColumnNameKind.SuspendLayout();
			this.SuspendLayout();

			this.gbBColumnNameKind.Controls.Add(this.cbbColumnNameStyle);
			this.gbBColumnNameKind.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbBColumnNameKind.Location = new Point(0, 0);
			this.gbBColumnNameKind.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.gbBColumnNameKind.Name = "gbBColumnNameKind";
			this.gbBColumnNameKind.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.gbBColumnNameKind.Size = new Size(388, 80);
			this.gbBColumnNameKind.TabIndex = 0;
			this.gbBColumnNameKind.TabStop = false;
			this.gbBColumnNameKind.Text = "Column Name Style";
			// 
			// cbbColumnNameStyle
			// 
			this.cbbColumnNameStyle.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
			this.cbbColumnNameStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbbColumnNameStyle.FormattingEnabled = true;
			this.cbbColumnNameStyle.Location = new Point(9, 29);
			this.cbbColumnNameStyle.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cbbColumnNameStyle.Name = "cbbColumnNameStyle";
			this.cbbColumnNameStyle.Size = new Size(368, 28);
			this.cbbColumnNameStyle.TabIndex = 0;
			this.cbbColumnNameStyle.SelectionChangeCommitted += new System.EventHandler(this.cbbColumnNameStyle_SelectionChangeCommitted);
			// 
			// SelectColumnNameKindForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.gbBColumnNameKind);
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.Name = "SelectColumnNameKindForm";
			this.Size = new Size(388, 80);
			this.gbBColumnNameKind.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
