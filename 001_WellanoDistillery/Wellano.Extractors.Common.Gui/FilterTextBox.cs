using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace Wellano.Extractors.Common.Gui
{
    /// <summary>
    /// A text box that filters the default view of <see cref="SourceCollection"/>: an item stays
    /// visible when one of the values that <see cref="ProvideFilterValuesFunc"/> gives for it
    /// contains the typed text, ignoring case. An empty text shows every item.
    /// </summary>
    public class FilterTextBox : TextBox
    {
        private ICollectionView view;

        public Func<object, IEnumerable<string>> ProvideFilterValuesFunc { get; set; }

        private IEnumerable sourceCollection;
        public IEnumerable SourceCollection
        {
            get { return sourceCollection; }
            set
            {
                if (view != null)
                    view.Filter = null;
                sourceCollection = value;
                view = value == null ? null : CollectionViewSource.GetDefaultView(value);
                if (view != null)
                    view.Filter = Matches;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            view?.Refresh();
        }

        private bool Matches(object item)
        {
            if (string.IsNullOrEmpty(Text) || ProvideFilterValuesFunc == null)
                return true;
            return ProvideFilterValuesFunc(item)?.Any(value => value != null && value.IndexOf(Text, StringComparison.OrdinalIgnoreCase) >= 0) == true;
        }
    }
}
