/*
 * Lets the user pick how a NameGenerator names a table (after the SAP object, after the
 * extraction, or a custom text) and whether a timestamp is appended, and shows a live preview of
 * the result. Initialize loads the generator's settings into the controls and then hooks the
 * change handlers. Each handler writes one setting back into the shared generator and calls
 * UpdatePreview, which asks the generator for a name at the current time. Initialize must run
 * before the user edits anything, because the handlers are only attached there.
 */
using System;
using XtractKernel.Scripting;

namespace Wellano.Distillery.Destinations
{
    /// <summary>
    /// A reusable Windows Forms UserControl that allows users to define how
    /// database table names are generated.
    /// </summary>
    /// <seealso cref="System.Windows.Forms.UserControl" />
    public class ObjectNameUserControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        /// <remarks>
        /// <para>Used by the designer to store components.</para>
        /// </remarks>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The object that generates the object names.
        /// </summary>
        private NameGenerator nameGenerator;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectNameUserControl"/> class.
        /// </summary>
        public ObjectNameUserControl()
        {
            // Creates every child control, so Caption and TimestampCheckBoxEnabled can be used
            // once the constructor returns.
            this.InitializeComponent();
        }

        #region Public Events

        /// <summary>
        /// Occurs when the timestamp check box has been checked or unchecked.
        /// </summary>
        public event EventHandler AppendsTimestampChanged;

        #endregion

        #region Public Instance Properties

        /// <summary>
        /// Gets or sets the caption for the group box that contains this control.
        /// </summary>
        /// <value>
        /// The group box's caption.
        /// </value>
        public string Caption
        {
            // Passes straight through to the group box; the designer default is "Table Name".
            get => this.nameGroupBox.Text;
            set => this.nameGroupBox.Text = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the timestamp check box
        /// is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the timestamp check box is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool TimestampCheckBoxEnabled
        {
            // Only enables or disables the box; its checked state is kept in the NameGenerator.
            get => this.timestampCheckBox.Enabled;
            set => this.timestampCheckBox.Enabled = value;
        }

        #endregion

        #region Public Instance Methods

        /// <summary>
        /// Initializes this control with the specified 
        /// <see cref="NameGenerator"/>.
        /// </summary>
        /// <param name="nameGenerator">The <see cref="NameGenerator"/>.</param>
        /// <exception cref="System.ArgumentNullException">
        ///   <paramref name="nameGenerator"/> is <c>null</c>.
        /// </exception>
        public void Initialize(NameGenerator nameGenerator)
        {
            if (nameGenerator == null)
            {
                throw new ArgumentNullException("nameGenerator");
            }

            // Text and check state are copied in before the handlers are attached, so these two
            // assignments do not write back into the generator or raise AppendsTimestampChanged.
            this.nameGenerator = nameGenerator;
            this.customTextBox.Text = this.nameGenerator.CustomName;
            this.timestampCheckBox.Checked = this.nameGenerator.AppendsTimestamp;

            // The mode is read before any radio handler is attached, because checking a radio
            // button below writes a mode back into the generator.
            ObjectNamingMode objectNamingMode
                = this.nameGenerator.ObjectNamingMode;

            this.customTextBox.TextChanged += this.customTextBox_TextChanged;

            this.timestampCheckBox.CheckedChanged +=
                this.timestampCheckBox_CheckedChanged;

            this.nameSAPRadioButton.CheckedChanged +=
                this.NameRadioButton_CheckedChanged;

            this.nameExtractionRadioButton.CheckedChanged +=
                this.NameRadioButton_CheckedChanged;

            this.nameCustomRadioButton.CheckedChanged +=
                this.NameRadioButton_CheckedChanged;

            // The handlers are already attached here, so checking a button runs
            // NameRadioButton_CheckedChanged. That sets the read-only state and the mode, and
            // draws the first preview. For example, Custom makes customTextBox editable and shows
            // the custom name. Any mode other than SAPObject or Custom falls back to the
            // extraction-name button.
            switch (objectNamingMode)
            {
                case ObjectNamingMode.SAPObject:
                    this.nameSAPRadioButton.Checked = true;
                    break;
                case ObjectNamingMode.Custom:
                    this.nameCustomRadioButton.Checked = true;
                    break;
                default:
                    this.nameExtractionRadioButton.Checked = true;
                    break;
            }
        }

        #endregion

        #region Protected Instance Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Child controls are disposed by the base class; only the designer container is
            // released here.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Private Instance Methods

        #region Event Handler

        /// <summary>
        /// All three radio buttons share this handler. It fires both for the button being unchecked
        /// and for the one being checked, so it reads the current state of the buttons rather than
        /// the sender; the two calls end in the same mode.
        /// </summary>
        private void NameRadioButton_CheckedChanged(
            object sender, EventArgs e)
        {
            bool isCustomNameChecked = this.nameCustomRadioButton.Checked;
            // The custom text can only be edited while "Custom" is selected.
            this.customTextBox.ReadOnly = !isCustomNameChecked;

            if (this.nameSAPRadioButton.Checked)
            {
                this.nameGenerator.ObjectNamingMode
                    = ObjectNamingMode.SAPObject;
            }
            else if (isCustomNameChecked)
            {
                this.nameGenerator.ObjectNamingMode
                    = ObjectNamingMode.Custom;
            }
            else
            {
                this.nameGenerator.ObjectNamingMode
                    = ObjectNamingMode.ExtractionName;
            }

            this.UpdatePreview();
        }

        private void customTextBox_TextChanged(
            object sender, EventArgs e)
        {
            // The text is stored on every keystroke, even when another mode is active, so
            // switching back to Custom keeps it.
            this.nameGenerator.CustomName = this.customTextBox.Text;

            this.UpdatePreview();
        }

        private void timestampCheckBox_CheckedChanged(
            object sender, EventArgs e)
        {
            // The generator is updated before the event is raised, so subscribers that read the
            // generator see the new value.
            this.nameGenerator.AppendsTimestamp
                = this.timestampCheckBox.Checked;

            if (this.AppendsTimestampChanged != null)
            {
                this.AppendsTimestampChanged(this, EventArgs.Empty);
            }

            this.UpdatePreview();
        }

        #endregion Event Handler

        /// <summary>
        /// Shared end step of every handler. It passes the current clock time, so with a timestamp
        /// appended the preview changes on each update.
        /// </summary>
        private void UpdatePreview()
        {
            try
            {
                // Only XtractScriptEvaluatorException is caught; any other exception from
                // GenerateName passes to the caller.
                this.objectNameTextBox.Text =
                    this.nameGenerator.GenerateName(DateTime.Now);
            }
            catch (XtractScriptEvaluatorException exception)
            {
                // A script error replaces the preview text, as in the WPF control.
                this.objectNameTextBox.Text = exception.Message;
            }
        }

        #region Initialization

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This method is required for proper functioning of the
        /// GUI design and development environment.
        /// </para>
        /// <para>
        /// If this method is changed in the code editor, the
        /// changes will be overwritten in the design environment.
        /// </para>
        /// </remarks>
        private void InitializeComponent()
        {
            this.nameGroupBox = new System.Windows.Forms.GroupBox();
            this.customTextBox = new System.Windows.Forms.TextBox();
            this.nameCustomRadioButton = new System.Windows.Forms.RadioButton();
            this.timestampCheckBox = new System.Windows.Forms.CheckBox();
            this.nameExtractionRadioButton = new System.Windows.Forms.RadioButton();
            this.nameSAPRadioButton = new System.Windows.Forms.RadioButton();
            this.objectNameTextBox = new System.Windows.Forms.TextBox();
            this.nameGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // nameGroupBox
            // 
            this.nameGroupBox.Controls.Add(this.customTextBox);
            this.nameGroupBox.Controls.Add(this.nameCustomRadioButton);
            this.nameGroupBox.Controls.Add(this.timestampCheckBox);
            this.nameGroupBox.Controls.Add(this.nameExtractionRadioButton);
            this.nameGroupBox.Controls.Add(this.nameSAPRadioButton);
            this.nameGroupBox.Controls.Add(this.objectNameTextBox);
            this.nameGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nameGroupBox.Location = new System.Drawing.Point(0, 0);
            this.nameGroupBox.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.nameGroupBox.Name = "nameGroupBox";
            this.nameGroupBox.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.nameGroupBox.Size = new System.Drawing.Size(388, 207);
            this.nameGroupBox.TabIndex = 27;
            this.nameGroupBox.TabStop = false;
            this.nameGroupBox.Text = "Table Name";
            // 
            // customTextBox
            // 
            this.customTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.customTextBox.Location = new System.Drawing.Point(108, 132);
            this.customTextBox.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.customTextBox.Name = "customTextBox";
            this.customTextBox.ReadOnly = true;
            this.customTextBox.Size = new System.Drawing.Size(272, 26);
            this.customTextBox.TabIndex = 104;
            // 
            // nameCustomRadioButton
            // 
            this.nameCustomRadioButton.Location = new System.Drawing.Point(8, 133);
            this.nameCustomRadioButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.nameCustomRadioButton.Name = "nameCustomRadioButton";
            this.nameCustomRadioButton.Size = new System.Drawing.Size(102, 24);
            this.nameCustomRadioButton.TabIndex = 103;
            this.nameCustomRadioButton.TabStop = true;
            this.nameCustomRadioButton.Text = "Custom";
            this.nameCustomRadioButton.UseVisualStyleBackColor = true;
            // 
            // timestampCheckBox
            // 
            this.timestampCheckBox.Location = new System.Drawing.Point(8, 169);
            this.timestampCheckBox.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.timestampCheckBox.Name = "timestampCheckBox";
            this.timestampCheckBox.Size = new System.Drawing.Size(169, 33);
            this.timestampCheckBox.TabIndex = 99;
            this.timestampCheckBox.Text = "Append timestamp";
            this.timestampCheckBox.UseVisualStyleBackColor = true;
            // 
            // nameExtractionRadioButton
            // 
            this.nameExtractionRadioButton.Location = new System.Drawing.Point(8, 99);
            this.nameExtractionRadioButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.nameExtractionRadioButton.Name = "nameExtractionRadioButton";
            this.nameExtractionRadioButton.Size = new System.Drawing.Size(283, 24);
            this.nameExtractionRadioButton.TabIndex = 97;
            this.nameExtractionRadioButton.TabStop = true;
            this.nameExtractionRadioButton.Text = "Same as name of extraction";
            this.nameExtractionRadioButton.UseVisualStyleBackColor = true;
            // 
            // nameSAPRadioButton
            // 
            this.nameSAPRadioButton.Location = new System.Drawing.Point(8, 65);
            this.nameSAPRadioButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.nameSAPRadioButton.Name = "nameSAPRadioButton";
            this.nameSAPRadioButton.Size = new System.Drawing.Size(283, 24);
            this.nameSAPRadioButton.TabIndex = 96;
            this.nameSAPRadioButton.Text = "Same as name of SAP object";
            this.nameSAPRadioButton.UseVisualStyleBackColor = true;
            // 
            // objectNameTextBox
            // 
            this.objectNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.objectNameTextBox.Location = new System.Drawing.Point(8, 29);
            this.objectNameTextBox.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.objectNameTextBox.Name = "objectNameTextBox";
            this.objectNameTextBox.ReadOnly = true;
            this.objectNameTextBox.Size = new System.Drawing.Size(372, 26);
            this.objectNameTextBox.TabIndex = 95;
            // 
            // ObjectNameUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.nameGroupBox);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "ObjectNameUserControl";
            this.Size = new System.Drawing.Size(388, 207);
            this.nameGroupBox.ResumeLayout(false);
            this.nameGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// These fields are assigned in InitializeComponent and are null until the constructor has
        /// run it.
        /// </summary>
        private System.Windows.Forms.GroupBox nameGroupBox;
        private System.Windows.Forms.RadioButton nameExtractionRadioButton;
        private System.Windows.Forms.RadioButton nameSAPRadioButton;
        private System.Windows.Forms.TextBox objectNameTextBox;
        private System.Windows.Forms.CheckBox timestampCheckBox;
        private System.Windows.Forms.TextBox customTextBox;
        private System.Windows.Forms.RadioButton nameCustomRadioButton;

        #endregion Initialization

        #endregion Private Instance Methods
    }
}
