/*
 * Shows the license text by loading the embedded RTF stream into the rich text box when the page
 * initialises.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;

namespace Wellano.Setup.Gui
{
    partial class LicenseAgreementPage : IComponentConnector
    {
        public LicenseAgreementPage()
        {
            InitializeComponent();
        }

        protected override Task InitializeInternalAsync()
        {
            using (var stream = ResourceManager.Eula)
            {
                // Selecting everything first makes the load replace any existing content rather
                // than insert at the caret.
                LicenseAgreementRichTextBox.SelectAll();
                LicenseAgreementRichTextBox.Selection.Load(stream, DataFormats.Rtf);

                return Task.CompletedTask;
            }
        }
    }
}
