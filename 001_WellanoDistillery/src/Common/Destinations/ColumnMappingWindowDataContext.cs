/*
 * Backs a column-mapping window. It holds the full set of destination rows and the source columns,
 * and exposes an observable, filtered copy of the rows, chosen by two checkboxes: one for mapped
 * rows and one for unmapped rows. Changing either checkbox rebuilds that copy from the full set
 * and hands it to the grid's filter text box. Change notifications tell bindings about each new
 * collection and about any later edits to it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using Wellano.Extractors.Common;
using Wellano.Extractors.Common.Gui;

namespace Wellano.Distillery.Common.Destinations {
    public class ColumnMappingWindowDataContext : INotifyPropertyChanged {
        private readonly IEnumerable<ColumnMappingWindowRow> mappingRows;
        private readonly FilterTextBox gridFilterTextBox;

        public ColumnMappingWindowRow SelectedColumnMappingWindowRow { get; set; }
        private ObservableCollection<ColumnMappingWindowRow> columnMappingRowsWindow;
        public ObservableCollection<ColumnMappingWindowRow> ColumnMappingRowsWindow {
            get { return columnMappingRowsWindow; }
            private set {
                columnMappingRowsWindow = value;
                // Each rebuild creates a new collection, so the handler is attached to that
                // instance. Adding or removing rows then also notifies bindings of this property.
                ColumnMappingRowsWindow.CollectionChanged += (sender, args) => OnPropertyChanged();
                OnPropertyChanged();
            }
        }

        public IEnumerable<ResultColumn> SourceColumnsWindow { get; }

        private bool isDisplayMappedChecked = true;
        public bool IsDisplayNotMappedChecked {
            get { return isDisplayNotMappedChecked; }
            set {
                isDisplayNotMappedChecked = value;
                OnPropertyChanged();
                UpdateGridCollection();
            }
        }

        private bool isDisplayNotMappedChecked = true;
        public bool IsDisplayMappedChecked {
            get { return isDisplayMappedChecked; }
            set {
                isDisplayMappedChecked = value;
                OnPropertyChanged();
                UpdateGridCollection();
            }
        }

        public ColumnMappingWindowDataContext(IEnumerable<ColumnMappingWindowRow> mappingRows, IEnumerable<ResultColumn> sourceColumns, FilterTextBox gridFilterTextBox) {
            this.mappingRows = mappingRows;
            this.gridFilterTextBox = gridFilterTextBox;
            SourceColumnsWindow = sourceColumns;

            // Both flags start true, so the first build shows every row.
            UpdateGridCollection();
        }

        /// <summary>
        /// Depending on which checkbox is checked, 
        /// update the Previewgrid collection to only display rows with/without sources
        /// </summary>
        private void UpdateGridCollection() {
            // Trace of the four cases. Both checked: the test is IsSourceNull==true ||
            // IsSourceNull!=true, so every row matches. Only not-mapped checked:
            // IsSourceNull==true || IsSourceNull!=false, so only rows without a source. Only
            // mapped checked: only rows with a source. Neither checked: empty. A row's own
            // IsSourceNull change does not refilter until a checkbox changes.
            IEnumerable<ColumnMappingWindowRow> matchingRows = IsDisplayNotMappedChecked || IsDisplayMappedChecked ? mappingRows.Where(row => row.IsSourceNull == IsDisplayNotMappedChecked || row.IsSourceNull != IsDisplayMappedChecked) : Enumerable.Empty<ColumnMappingWindowRow>();
            ColumnMappingRowsWindow = new ObservableCollection<ColumnMappingWindowRow>(matchingRows);
            // The filter box must receive the new collection, or its text filtering would keep
            // working on the previous one.
            gridFilterTextBox.SourceCollection = ColumnMappingRowsWindow;
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string property = "") {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
