/*
 * Backs a dialog in which the user assigns a source result column to each column of an existing
 * destination file or entity. The constructor checks the given mapping, builds one row per
 * destination column and fills it from that mapping. If no mapping entries are left, it then pairs
 * columns by equal name. Row edits stay in the data context until OK, which writes every row back
 * into the ColumnMapping and closes with a true DialogResult.
 */
#nullable enable

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Wellano.Distillery.Common.Destinations;
using Wellano.Extractors.Common;
using Wellano.Extractors.Common.Gui;
using Wellano.SyntacticSugar;
using Wellano.Wpf;

namespace Wellano.Distillery.Destinations
{
    public partial class ColumnMappingWindow : Window
    {
        private readonly ColumnMappingWindowDataContext dataContext;
        private readonly System.Collections.Generic.IEnumerable<ResultColumn> sourceColumns;
        private readonly IDestinationColumnMappable definition;

        public ColumnMappingWindow(ColumnMapping mapping, System.Collections.Generic.IEnumerable<ResultColumn> sourceColumns, System.Collections.Generic.IEnumerable<ResultColumn> existingEntityColumns, IDestinationColumnMappable definition, Window owner)
            : this(mapping, sourceColumns, existingEntityColumns, definition)
        {
            Owner = owner;
        }

        private ColumnMappingWindow(ColumnMapping mapping, System.Collections.Generic.IEnumerable<ResultColumn> sourceColumns, System.Collections.Generic.IEnumerable<ResultColumn> existingEntityColumns,
            IDestinationColumnMappable definition)
        {
            InitializeComponent();
            this.definition = definition;
            this.sourceColumns = sourceColumns;
            this.ColumnsMapping = mapping;
            // An entry that names a missing destination column makes the whole mapping stale, so
            // it is discarded. The emptied mapping then triggers AutoMap below.
            if (mapping != null && !mapping.Mappings.All(colMap => existingEntityColumns.Any(entityColumn => entityColumn.Name == colMap.DestinationColumnName)))
            {
                TheoMessageHelper.ShowWarning("One or more destination mapped columns do not exist in the destination file/entity.\nA new mapping will be initiated");
                mapping.Mappings.Clear();
            }

            var columnMappingRows = GetColumnMappingWindowRows(existingEntityColumns);
            // The grid filter matches rows by destination column name only; items that are not
            // rows give null.
            GridFilterTextBox.ProvideFilterValuesFunc
                = arg => arg is ColumnMappingWindowRow row
                    ? row.DestinationColumn.Name.IntoEnumerable()
                    : null;
            // dataContext must be assigned before AutoMap runs, because AutoMap iterates its rows.
            this.DataContext = dataContext = new ColumnMappingWindowDataContext(columnMappingRows, this.sourceColumns, GridFilterTextBox);
            if (!ColumnsMapping.Mappings.Any())
                AutoMap();
        }
        private ColumnMapping ColumnsMapping { get; }

        /// <summary>
        /// Rows keep the order of existingEntityColumns. When several entries name the same
        /// destination, the first one wins. An entry whose source name is null or unknown leaves
        /// the row with a null source, which marks it invalid.
        /// </summary>
        private System.Collections.Generic.IEnumerable<ColumnMappingWindowRow> GetColumnMappingWindowRows(System.Collections.Generic.IEnumerable<ResultColumn> existingEntityColumns)
        {
            var columnMappingWindowRows = (from existingEntityColumn in existingEntityColumns
                                           select new ColumnMappingWindowRow(existingEntityColumn)).ToList();

            foreach (var row in columnMappingWindowRows)
            {
                if (ColumnsMapping.Mappings.Any(columnMap => columnMap.DestinationColumnName == row.DestinationColumn.Name))
                {
                    var name = ColumnsMapping.Mappings.First(x => x.DestinationColumnName == row.DestinationColumn.Name).SourceColumnName;
                    if (name is not null && sourceColumns.Any(sourceColumn => sourceColumn.Name == name))
                    {
                        row.SourceColumn = sourceColumns.First(sapColumn => sapColumn.Name == name);
                    }
                    else
                    {
                        row.SourceColumn = null; // If null then column is invalid
                    }
                }
            }

            return columnMappingWindowRows;
        }

        /// <summary>
        /// Matches each row to the first source column whose name equals the destination name and
        /// overwrites any earlier choice. Rows without a match are cleared. For example, 5 rows
        /// with 3 matches return (3, 2).
        /// </summary>
        private (uint mapped, uint notMapped) AutoMap()
        {
            uint mapped = 0, notMapped = 0;
            foreach (var row in dataContext.ColumnMappingRowsWindow)
            {
                if (sourceColumns.FirstOrDefault(sapColumn => sapColumn.Name == row.DestinationColumn.Name) is { } column)
                {
                    mapped++;
                    row.SourceColumn = column;
                }
                else
                {
                    notMapped++;
                    row.SourceColumn = null; // Not mapped
                }
            }

            return (mapped, notMapped);
        }

        /// <summary>
        /// Existing entries are updated in place and rows without an entry get a new ColumnMap.
        /// Unmapped rows store a null source name instead of being dropped.
        /// </summary>
        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            foreach (var row in dataContext.ColumnMappingRowsWindow)
            {
                if (ColumnsMapping.Mappings.FirstOrDefault(columnMap => columnMap.DestinationColumnName == row.DestinationColumn.Name) is { } mapping)
                {
                    mapping.SourceColumnName = row.SourceColumn?.Name;
                }
                else
                {
                    ColumnsMapping.Mappings.Add(new ColumnMap(row.DestinationColumn.Name, row.SourceColumn?.Name));
                }
            }
            this.DialogResult = true;
            Close();
        }

        private void AutoMapButton_OnClick(object sender, RoutedEventArgs e)
        {
            var (mapped, notMapped) = AutoMap();
            TheoMessageHelper.ShowInfo($"{mapped} columns were mapped and {notMapped} were not mapped");
        }

        private void SourceColumnsComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Types are checked only for a single-item change made while the list is open. The
            // definition must support typed checks and a row must be selected.
            if (sender is ComboBox { IsDropDownOpen: true } &&
                definition is IDestinationColumnMappableTyped columnMappableTyped &&
                dataContext.SelectedColumnMappingWindowRow is not null &&
                e.RemovedItems.Count == 1 &&
                e.AddedItems.Count == 1)
            {
                var previous = (ResultColumn) e.RemovedItems[0]!;
                var current = (ResultColumn) e.AddedItems[0]!;
                // An incompatible choice is undone by restoring the previous source column on the
                // selected row.
                if (current is not null && !columnMappableTyped.AreColumnsTypesCompatible(current, dataContext.SelectedColumnMappingWindowRow.DestinationColumn) )
                {
                    TheoMessageHelper.ShowError($"Columns types are incompatible for mapping: {dataContext.SelectedColumnMappingWindowRow.DestinationColumn.ResultType} and {current.ResultType}");
                    dataContext.SelectedColumnMappingWindowRow.SourceColumn = previous;
                }
            }
        }

        /// <summary>
        /// Checking clears every row's source and sets IsSourceNull. Unchecking only resets the
        /// flag, so sources stay empty. An indeterminate state is ignored.
        /// </summary>
        private void NotMappedCheckBox_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox { IsChecked: { } isChecked })
            {
                foreach (var row in dataContext.ColumnMappingRowsWindow)
                {
                    if (isChecked)
                        row.SourceColumn = null;
                    row.IsSourceNull = isChecked;
                }
            }
        }
    }
}
