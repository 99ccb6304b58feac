/*
 * A list view that scrolls to the bottom whenever its items change, so the newest entry stays
 * visible.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Wellano.Setup.Gui
{
    partial class ProgressListView : ListView
    {
        /// <summary>
        /// This stays null until Loaded, so changes before then do not scroll.
        /// </summary>
        ScrollViewer statusScrollViewer;

        public ProgressListView()
        {
            InitializeComponent();

            ((INotifyCollectionChanged)Items).CollectionChanged += CollectionChangedOnCollectionChanged;
        }

        void CollectionChangedOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            statusScrollViewer?.ScrollToBottom();
        }

        void ProgressListView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Both casts require the template's first child to be a Border holding a ScrollViewer,
            // or they throw InvalidCastException.
            var border = (Border)VisualTreeHelper.GetChild(this, 0);
            statusScrollViewer = (ScrollViewer)VisualTreeHelper.GetChild(border, 0);
        }
    }
}
