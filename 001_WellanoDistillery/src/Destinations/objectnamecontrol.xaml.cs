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
		}

		private void Selection_Changed(object sender, RoutedEventArgs e)
		{
			ClearScriptError();
			UpdateExtractionName();
		}

		private void TextBox_TextChanged(object sender, TextChangedEventArgs e) => UpdateExtractionName();

		private void UpdateExtractionName()
		{
			try
			{
				// The cast requires Initialize to have set the DataContext. The preview uses the
				// current time, so a timestamp shows the moment of the change.
				ExtractionName.Text = ((NameGenerator) DataContext).GenerateName(DateTime.Now);
				ExtractionName.ToolTip = ExtractionName.Text;

				ClearScriptError();
			}
			catch (XtractScriptEvaluatorException exception)
			{
				// Only script evaluation errors are caught, and the message replaces the preview
				// text.
				ShowScriptError($"{exception.Message}");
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
			// ClearValue restores the style default instead of setting a fixed colour.
			CustomInput.ClearValue(BackgroundProperty);
			ExtractionName.ClearValue(BorderBrushProperty);
		}
	}
}
