/*
 * Code-behind for a user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Wellano.Distillery.Destinations
{
    /// <summary>
    /// Interaction logic for ColumnNameStyleControl.xaml
    /// </summary>
    public partial class ColumnNameStyleControl : UserControl
    {
        public ColumnNameStyleControl()
        {
            this.InitializeComponent();
        }
    }
}
