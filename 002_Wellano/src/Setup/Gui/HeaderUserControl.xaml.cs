/*
 * A header control that exposes Heading and SubHeading as dependency properties. It uses itself as
 * DataContext so its markup can bind to them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Wellano.Setup.Gui
{
    partial class HeaderUserControl : UserControl
    {
        public HeaderUserControl()
        {
            // DataContext is assigned before InitializeComponent runs.
            DataContext = this;

            InitializeComponent();
        }

        /// <summary>
        /// No metadata is given, so the property defaults to null.
        /// </summary>
        public static readonly DependencyProperty HeadingProperty = DependencyProperty.Register(
            nameof(Heading),
            typeof(string),
            typeof(HeaderUserControl));

        public string Heading
        {
            get => (string)GetValue(HeadingProperty);

            set => SetValue(HeadingProperty, value);
        }

        public static readonly DependencyProperty SubHeadingProperty = DependencyProperty.Register(
            nameof(SubHeading),
            typeof(string),
            typeof(HeaderUserControl));

        public string SubHeading
        {
            get => (string)GetValue(SubHeadingProperty);

            set => SetValue(SubHeadingProperty, value);
        }
    }
}
