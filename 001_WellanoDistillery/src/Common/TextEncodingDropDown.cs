/*
 * A drop-down of text encodings that shows each item's EncodingName. Call Initialize after
 * construction to fill the list.
 */
using System.Windows.Forms;

using Wellano.Common.Encoding;

namespace Wellano.Distillery.Common {
    public partial class TextEncodingDropDown : UserControl {

        public object SelectedItem {
            get { return cmbEncoding.SelectedItem; }
            set { cmbEncoding.SelectedItem = value; }
        }

        public TextEncodingDropDown() {
            InitializeComponent();
        }

        public void Initialize(bool withPreamble) {
            // This replaces the whole data source, so calling it again swaps every entry.
            cmbEncoding.DataSource = withPreamble ? TheoEncoding.EncodingsWithPreamble : TheoEncoding.EncodingsNoPreamble;
        }
    }
}
