/*
 * WPF control that edits a NameGenerator and previews the object name it produces. Initialize
 * restores the inputs from the generator. After that, every selection or text change goes through
 * UpdateExtractionName, which copies all three inputs back into the generator and regenerates the
 * preview. A script evaluation error replaces the preview with its message and marks the custom
 * input red.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using XtractKernel.Scripting;

namespace Wellano.Distillery.Destinations
{
	[SuppressMessage("ReSharper", "RedundantCheckBeforeAssignment")]
	public partial class ObjectNameControl : UserControl
	{
		public ObjectNameControl()
		{
			InitializeComponent();
		}

		public void Initialize(NameGenerator nameGenerator)
		{
			DataContext = nameGenerator;
			// Read first: each input's handler writes every input back to the generator.
			var mode = nameGenerator.ObjectNamingMode;
			var appendsTimestamp = nameGenerator.AppendsTimestamp;
			CustomInput.Text = nameGenerator.CustomName;
			// The mode button is checked last, so any handler it runs sees the restored text and
			// timestamp. SAPObject selects ObjectNameRB, Custom selects CustomRB, and any other
			// mode selects ExtractionNameRB.
			TimestampCB.IsChecked = appendsTimestamp;
			(mode == ObjectNamingMode.SAPObject ? ObjectNameRB : mode == ObjectNamingMode.Custom ? CustomRB : ExtractionNameRB).IsChecked = true;
		}

		private void Selection_Changed(object sender, RoutedEventArgs e)
		{
			ClearScriptError();
			UpdateExtractionName();
		}

		private void TextBox_TextChanged(object sender, TextChangedEventArgs e) => UpdateExtractionName();

		private void UpdateExtractionName()
		{
			var nameGenerator = (NameGenerator) DataContext;
			nameGenerator.CustomName = CustomInput.Text;
			nameGenerator.AppendsTimestamp = TimestampCB.IsChecked == true;
			// IsChecked == true treats a null (indeterminate) state as unchecked. When no button
			// is checked, the mode falls back to ExtractionName.
			nameGenerator.ObjectNamingMode = ObjectNameRB.IsChecked == true ? ObjectNamingMode.SAPObject
				: CustomRB.IsChecked == true ? ObjectNamingMode.Custom : ObjectNamingMode.ExtractionName;
			try
			{
				// The cast above requires Initialize to have set the DataContext. The preview uses the
				// current time, so a timestamp shows the moment of the change.
				ExtractionName.Text = nameGenerator.GenerateName(DateTime.Now);
				ExtractionName.ToolTip = ExtractionName.Text;

				ClearScriptError();
			}
			catch (XtractScriptEvaluatorException exception)
			{
				// The preview box shows the error message in place of a name until a later
				// successful generation.
				ShowScriptError(exception.Message);
			}
		}

		private void ShowScriptError(string message)
		{
			CustomInput.Background = new SolidColorBrush(Colors.Red) { Opacity = 0.25 };
			ExtractionName.BorderBrush = Brushes.Red;
			ExtractionName.Text = message;
			ExtractionName.ToolTip = message;
		}

		private void ClearScriptError()
		{
			// ClearValue drops the local value so the style or default value applies again, rather
			// than setting a fixed colour.
			CustomInput.ClearValue(BackgroundProperty);
			ExtractionName.ClearValue(BorderBrushProperty);
		}
	}
}
