/*
 * A WPF drop-down of text encodings: Initialize picks whether the list holds the encodings with or
 * without a preamble, and SelectedItem reads or sets the inner combo box's selection directly.
 */
using System.Windows;
using System.Windows.Controls;
namespace Wellano.Distillery.Common
{
	/// <summary>
	///   Interaction logic for TextEncodingDropDown4WPF.xaml.
	/// </summary>
	public partial class TextEncodingDropDown4WPF
	{
		public TextEncodingDropDown4WPF()
		{
			InitializeComponent();
		}

		public object SelectedItem
		{
			get => cmbEncoding.SelectedItem;
			set => cmbEncoding.SelectedItem = value;
		}

		public void Initialize(bool withPreamble)
		{
			cmbEncoding.ItemsSource = withPreamble ? global::Wellano.Common.Encoding.TheoEncoding.EncodingsWithPreamble : global::Wellano.Common.Encoding.TheoEncoding.EncodingsNoPreamble;
		}
	}
}
