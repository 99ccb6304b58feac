/*
 * Tests the WinForms settings controls of file destinations. Each control is placed on a shown
 * form, its private child controls are reached through reflection and driven like a user would,
 * and the results are checked in the settings or the NameGenerator. The tests cover the column
 * name style picker, the text encoding drop-down, the choice for existing files, and the object
 * name editor with its live preview.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Wellano.Common.Encoding;
using Wellano.Distillery.Common;
using Wellano.Distillery.Destinations;
using Wellano.Extractors.Common;
using Wellano.Extractors.Conversion;
using Xunit;

namespace Wellano.Tests.DistilleryControls
{
    public class WinFormsControlsTests
    {
        /// <summary>
        /// Minimal file destination settings for the controls to bind to. They have no settings
        /// control, a default NameConverter, an empty name suffix, unlimited valid dates and the
        /// date format yyyyMMdd.
        /// </summary>
        private sealed class FileSettings : DestinationSettings, IFileDestinationSettings
        {
            public ExistingFileAction ExistingFileAction { get; set; }
            public override IDestinationSettingsUserControl NewUserControl() => null;
            protected override NameConverter NameConverter => new NameConverter();
            protected override string NameSuffix => "";
            protected override DateTime DateMinValid => DateTime.MinValue;
            protected override DateTime DateMaxValid => DateTime.MaxValue;
            protected override string DateFormat => "yyyyMMdd";
        }

        /// <summary>
        /// Reads a private instance field, here a child control, by name. An unknown name makes
        /// GetField return null, so the call throws.
        /// </summary>
        private static T Get<T>(object control, string field)
            => (T) control.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(control);

        /// <summary>Puts the control on a form, initializes it and shows it, as the program's settings dialogs do.</summary>
        private static Form Show(Control control, Action initialize)
        {
            var form = new Form();
            form.Controls.Add(control);
            initialize();
            form.Show();
            // The caller's using block disposes the form, and with it the hosted control.
            return form;
        }

        [Fact]
        public void ColumnNameKindIsShownAndTheUsersPickIsStored()
        {
            var settings = new FileSettings { ColumnNameKind = ColumnNameStyle.CodeAndText };
            var control = new SelectColumnNameKindForm();
            using (Show(control, () => control.Initialize(settings)))
            {
                var combo = Get<ComboBox>(control, "cbbColumnNameStyle");
                // The combo shows the stored style by its enum name.
                Assert.Equal(nameof(ColumnNameStyle.CodeAndText), combo.Text);

                combo.SelectedIndex = combo.FindStringExact(nameof(ColumnNameStyle.TextAndCode));
                // Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the
                // protected raiser is called to act like a user's pick. Only then is the style
                // stored.
                typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(combo, new object[] { EventArgs.Empty });
                Assert.Equal(ColumnNameStyle.TextAndCode, settings.ColumnNameKind);
            }
        }

        [Fact]
        public void TextEncodingDropDownShowsTheStoredEncodingAndGivesThePickedOne()
        {
            // Encodings with a preamble. The drop-down lists these, and Encoding.Unicode is
            // expected at index 1.
            var list = TheoEncoding.EncodingsWithPreamble;
            var control = new TextEncodingDropDown();
            using (Show(control, () => { }))
            {
                control.Initialize(true);
                control.SelectedItem = System.Text.Encoding.Unicode;
                var combo = Get<ComboBox>(control, "cmbEncoding");
                // The item count equals the list's, so the drop-down offers exactly these
                // encodings.
                Assert.Equal(list.Count, combo.Items.Count);
                Assert.Equal(1, combo.SelectedIndex);

                combo.SelectedIndex = 0;
                // A pick in the combo is returned by SelectedItem as the same encoding instance
                // from the list.
                Assert.Same(list[0], control.SelectedItem);
            }
        }

        [Fact]
        public void ExistingFilesChoiceIsStoredAndATimestampForcesAbort()
        {
            var settings = new FileSettings { ExistingFileAction = ExistingFileAction.Replace };
            // Gives the settings a generator; the control reads its timestamp flag.
            settings.InitNameGenerator("MARA", "Materials");
            var control = new ExistingFilesUserControl();
            using (Show(control, () => control.Initialize(settings)))
            {
                var append = Get<RadioButton>(control, "appendRadioButton");
                Assert.True(Get<RadioButton>(control, "replaceRadioButton").Checked);

                append.PerformClick();
                // Clicking the append button stores ExistingFileAction.None.
                Assert.Equal(ExistingFileAction.None, settings.ExistingFileAction);

                // Once names carry a timestamp, refreshing switches the action to Abort and
                // disables append.
                settings.NameGenerator.AppendsTimestamp = true;
                control.RefreshRadioButtons();
                Assert.Equal(ExistingFileAction.Abort, settings.ExistingFileAction);
                Assert.False(append.Enabled);
            }
        }

        [Fact]
        public void ObjectNameEditsTheGeneratorAndPreviewsTheName()
        {
            var settings = new FileSettings();
            settings.InitNameGenerator("MARA", "Materials");
            var generator = settings.NameGenerator;
            var control = new ObjectNameUserControl();
            using (Show(control, () => control.Initialize(generator)))
            {
                var preview = Get<TextBox>(control, "objectNameTextBox");
                // In the default mode the preview shows the extraction name, because these
                // settings add no suffix.
                Assert.Equal("Materials", preview.Text);

                // Choosing custom and typing updates the generator and the preview at once.
                Get<RadioButton>(control, "nameCustomRadioButton").PerformClick();
                Get<TextBox>(control, "customTextBox").Text = "Orders";
                Assert.Equal(ObjectNamingMode.Custom, generator.ObjectNamingMode);
                Assert.Equal("Orders", preview.Text);
                Get<TextBox>(control, "customTextBox").Text = "#{Source.";
                // An unclosed placeholder neither appears in the preview as typed nor leaves the
                // preview empty.
                Assert.NotEqual("#{Source.", preview.Text);
                Assert.NotEmpty(preview.Text);
                Get<TextBox>(control, "customTextBox").Text = "Orders";

                var raised = false;
                // The handler reads the generator when the event fires, so the flag must be stored
                // before the event is raised.
                control.AppendsTimestampChanged += (sender, args) => raised = generator.AppendsTimestamp;
                Get<CheckBox>(control, "timestampCheckBox").Checked = true;
                Assert.True(raised);
                // The preview now ends with a timestamp of the current time and no suffix.
                Assert.Matches(@"^Orders_\d{4}_\d\d_\d\d_\d\d_\d\d_\d\d_\d{3}$", preview.Text);
            }
        }
    }
}
