/*
 * WinForms control for choosing the existing-file action. Initialize keeps the settings, checks
 * the matching radio button and then applies the timestamp rule. Each CheckedChanged handler
 * writes its action into the shared settings object. When the name generator appends a timestamp,
 * only Abort stays selectable and it is forced on.
 */
using System;
using System.Windows.Forms;

namespace Wellano.Distillery.Destinations
{
	/// <summary>
	/// Allows the user to select the action that should be taken if a file already exists.
	/// </summary>
	public class ExistingFilesUserControl : UserControl
	{
		/// <summary>
		/// Set by Initialize. RefreshRadioButtons and every handler dereference it, so Initialize
		/// must run before any of them.
		/// </summary>
		private IFileDestinationSettings fileDestinationSettings;

		/// <summary>
		/// Creates an instance of the class ExistingFilesUserControl.
		/// </summary>
		public ExistingFilesUserControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Initialize the user control
		/// </summary>
		public void Initialize(IFileDestinationSettings fileDestinationSettings)
		{
			if (fileDestinationSettings == null)
				throw new ArgumentNullException(nameof(fileDestinationSettings));

			this.fileDestinationSettings = fileDestinationSettings;

			switch (this.fileDestinationSettings.ExistingFileAction)
			{
				case ExistingFileAction.None:
					appendRadioButton.Checked = true;
					break;
				case ExistingFileAction.Abort:
					abortRadioButton.Checked = true;
					break;
				default:
					replaceRadioButton.Checked = true;
					break;
			}
			RefreshRadioButtons();
		}

		/// <summary>
		/// Re-reads NameGenerator.AppendsTimestamp on each call, so callers can run it again after
		/// that flag changes.
		/// </summary>
		public void RefreshRadioButtons()
		{
			bool containsDateTimeValue = fileDestinationSettings.NameGenerator.AppendsTimestamp;
			appendRadioButton.Enabled = !containsDateTimeValue;
			replaceRadioButton.Enabled = !containsDateTimeValue;
			// Setting Checked raises abortRadioButton_CheckedChanged, which also stores Abort in
			// the settings. When no timestamp is appended, the buttons are re-enabled but the
			// current selection is left as it is.
			if (containsDateTimeValue)
			{
				abortRadioButton.Checked = true;
			}
		}

		private void replaceRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// CheckedChanged fires both for the button gaining the check and the one losing it, so
			// only the newly checked button writes its value.
			if (replaceRadioButton.Checked)
			{
				fileDestinationSettings.ExistingFileAction = ExistingFileAction.Replace;
			}
		}

		private void appendRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (appendRadioButton.Checked)
			{
				fileDestinationSettings.ExistingFileAction = ExistingFileAction.None;
			}
		}

		private void abortRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (abortRadioButton.Checked)
			{
				fileDestinationSettings.ExistingFileAction = ExistingFileAction.Abort;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only a disposing call releases the designer container; a finalizer call skips
			// managed resources.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
				 
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.existingGroupBox = new System.Windows.Forms.GroupBox();
			this.abortRadioButton = new System.Windows.Forms.RadioButton();
			this.appendRadioButton = new System.Windows.Forms.RadioButton();
			this.replaceRadioButton = new System.Windows.Forms.RadioButton();
			this.existingGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// existingGroupBox
			// 
			this.existingGroupBox.Controls.Add(this.abortRadioButton);
			this.existingGroupBox.Controls.Add(this.appendRadioButton);
			this.existingGroupBox.Controls.Add(this.replaceRadioButton);
			this.existingGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.existingGroupBox.Location = new System.Drawing.Point(0, 0);
			this.existingGroupBox.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.existingGroupBox.Name = "existingGroupBox";
			this.existingGroupBox.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.existingGroupBox.Size = new System.Drawing.Size(350, 142);
			this.existingGroupBox.TabIndex = 104;
			this.existingGroupBox.TabStop = false;
			this.existingGroupBox.Text = "Existing files";
			// 
			// abortRadioButton
			// 
			this.abortRadioButton.Location = new System.Drawing.Point(10, 102);
			this.abortRadioButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.abortRadioButton.Name = "abortRadioButton";
			this.abortRadioButton.Size = new System.Drawing.Size(146, 24);
			this.abortRadioButton.TabIndex = 2;
			this.abortRadioButton.TabStop = true;
			this.abortRadioButton.Text = "Abort extraction";
			this.abortRadioButton.UseVisualStyleBackColor = true;
			this.abortRadioButton.CheckedChanged += new System.EventHandler(this.abortRadioButton_CheckedChanged);
			// 
			// appendRadioButton
			// 
			this.appendRadioButton.Location = new System.Drawing.Point(9, 66);
			this.appendRadioButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.appendRadioButton.Name = "appendRadioButton";
			this.appendRadioButton.Size = new System.Drawing.Size(141, 24);
			this.appendRadioButton.TabIndex = 1;
			this.appendRadioButton.TabStop = true;
			this.appendRadioButton.Text = "Append results";
			this.appendRadioButton.UseVisualStyleBackColor = true;
			this.appendRadioButton.CheckedChanged += new System.EventHandler(this.appendRadioButton_CheckedChanged);
			// 
			// replaceRadioButton
			// 
			this.replaceRadioButton.Location = new System.Drawing.Point(10, 31);
			this.replaceRadioButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.replaceRadioButton.Name = "replaceRadioButton";
			this.replaceRadioButton.Size = new System.Drawing.Size(117, 24);
			this.replaceRadioButton.TabIndex = 0;
			this.replaceRadioButton.TabStop = true;
			this.replaceRadioButton.Text = "Replace file";
			this.replaceRadioButton.UseVisualStyleBackColor = true;
			this.replaceRadioButton.CheckedChanged += new System.EventHandler(this.replaceRadioButton_CheckedChanged);
			// 
			// ExistingFilesUserControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.existingGroupBox);
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.Name = "ExistingFilesUserControl";
			this.Size = new System.Drawing.Size(350, 142);
			this.existingGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Instance Fields ...
		private System.Windows.Forms.GroupBox existingGroupBox;
		private System.Windows.Forms.RadioButton abortRadioButton;
		private System.Windows.Forms.RadioButton appendRadioButton;
		private System.Windows.Forms.RadioButton replaceRadioButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion
	}
}
