/*
 * Code-behind for a user control; its constructor just loads the layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Wellano.Distillery.Destinations
{
    /// <summary>
    /// Interaction logic for DateConversionControl.xaml
    /// </summary>
    public partial class DateConversionControl : UserControl
    {
        public DateConversionControl()
        {
            InitializeComponent();
        }
    }
}
