/*
 * Code-behind for an information page: it only loads its markup, and its Loaded handler does
 * nothing.
 */
using System.Windows;
using System.Windows.Markup;

namespace Wellano.Setup.Gui
{
    partial class GeneralInfoPage : IComponentConnector
    {
        public GeneralInfoPage()
        {
            InitializeComponent();
        }

        private void InstallationPage_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
