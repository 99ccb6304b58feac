/*
 * WPF control for a file-splitting limit in MB or lines, where 0 means no splitting. A checkbox
 * enables the input panel, and each parsed value is reported through OnMaxSizeChanged. Unchecking
 * the box reports 0.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Wellano.Distillery.Destinations
{
	[SuppressMessage("ReSharper", "RedundantCheckBeforeAssignment")]
	public partial class SizeLimitControl : UserControl
	{
		public event EventHandler<int> OnMaxSizeChanged; 

		public SizeLimitControl()
		{
			InitializeComponent();
		}

		public void Initialize(int initialValue, FileSizeUnit unit)
		{
			// A limit of 0 leaves the box unchecked. For example, Initialize(0, FileSizeUnit.MB)
			// shows "0" with splitting off.
			FileSplittingCheckBox.IsChecked = initialValue != 0;

			switch (unit)
			{
				case FileSizeUnit.MB:
					UnitTextBlock.Text = "MB";
					break;
				case FileSizeUnit.Lines:
					UnitTextBlock.Text = "Lines";
					break;
			}

			SetValue(initialValue);
		}

		private void SetValue(int value)
		{
			MaxFileSizeTextBox.Text = value.ToString();
			OnMaxSizeChanged?.Invoke(this, value);
		}

		private void FileSplittingCheckBox_OnChecked(object sender, RoutedEventArgs e)
		{
			ControlsStackPanel.IsEnabled = true == FileSplittingCheckBox.IsChecked;

			// The limit resets to 0. Re-checking the box keeps 0 until the user types a new value.
			if (false == FileSplittingCheckBox.IsChecked)
			{
				SetValue(0);
			}
		}

		private void MaxFileSizeTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			// Empty or unparsable text, such as after deleting every digit, reports nothing, so
			// subscribers keep the last value.
			if (int.TryParse(MaxFileSizeTextBox.Text, out int value))
			{
				OnMaxSizeChanged?.Invoke(this, value);
			}
		}

		private void MaxFileSizeTextBox_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Each typed chunk must parse as an int on its own. "7" passes, while "a" or a lone
			// "-" is rejected.
			e.Handled = !int.TryParse(e.Text, out _);
		}
	}
}
