/*
 * Code-behind for an uninstall information page that only loads its markup.
 */
using System.Windows;
using System.Windows.Markup;

namespace Wellano.Setup.Gui
{
    partial class GeneralUninstallInfoPage : IComponentConnector
    {
        public GeneralUninstallInfoPage()
        {
            InitializeComponent();
        }
    }
}
