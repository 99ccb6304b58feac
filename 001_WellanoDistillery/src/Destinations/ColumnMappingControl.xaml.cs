/*
 * A user control that stores destination settings, source column metadata and a destination
 * definition through Initialize, which must run before the control is used. The map button fetches
 * the destination's existing columns behind a progress dialog and rejects an empty result or
 * duplicate names. It then opens ColumnMappingWindow modally on the settings' ColumnMapping.
 * IsColumnMappingEnabled reads and writes that same ColumnMapping and raises PropertyChanged.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Wellano.Distillery.Common.Destinations;
using Wellano.Extractors.Common;
using Wellano.Wpf;

namespace Wellano.Distillery.Destinations
{
    /// <summary>
    /// Interaction logic for ColumnMappingControl.xaml
    /// </summary>
    public partial class ColumnMappingControl : UserControl, INotifyPropertyChanged
    {
        private IEnumerable<ResultColumn>? columnMetadata;
        private DestinationSettings destinationSettings;

        private IDestinationColumnMappable destinationDefinition;

        public bool IsColumnMappingEnabled
        {
            // Returns false while settings or their ColumnMapping are null, such as before
            // Initialize has run.
            get => destinationSettings?.ColumnMapping?.IsEnabled == true;
            set
            {
                // The setter has no null guard, so it depends on Initialize having stored settings
                // with a non-null ColumnMapping.
                destinationSettings.ColumnMapping.IsEnabled = value;
                OnPropertyChanged();
            }
        }

        public ColumnMappingControl()
        {
            this.InitializeComponent();
        }

        public void Initialize(DestinationSettings settings, IEnumerable<ResultColumn>? columnMetadata, IDestinationColumnMappable destinationDefinition)
        {
            // The definition is checked first, so a null definition throws before settings or
            // metadata are stored.
            this.destinationDefinition = destinationDefinition ?? throw new ArgumentNullException(nameof(destinationDefinition));
            Initialize(settings, columnMetadata);
        }

        private void Initialize(DestinationSettings? destinationSettings, IEnumerable<ResultColumn>? columnMetadata)
        {
            this.destinationSettings = destinationSettings ?? throw new ArgumentNullException(nameof(destinationSettings));
            // This dereferences ColumnMapping, so settings must carry a non-null ColumnMapping or
            // this throws.
            this.ColumnMappingCheckBox.IsChecked = destinationSettings.ColumnMapping.IsEnabled;
            // Metadata is checked last, so a null here throws after settings and the checkbox are
            // already assigned.
            this.columnMetadata = columnMetadata ?? throw new ArgumentNullException(nameof(columnMetadata));
        }

        /// <summary>
        /// Every exception is caught inside this async void handler, so none escapes to the
        /// dispatcher.
        /// </summary>
        private async void MapButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                IList<ResultColumn>? destinationColumns = null;
                using var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(10));
                // The lambda assigns the captured variable, which stays null if the fetch never
                // runs or returns null.
                await ProgressDialog.RunAndShowAsync(Window.GetWindow(this), "Destination columns", "Fetching columns", cts, p => destinationColumns = destinationDefinition.GetExistingEntityColumns(destinationSettings));

                // Null and empty results are both treated as the destination having no header row.
                if (destinationColumns == null || !destinationColumns.Any())
                {
                    throw new Extractors.Common.ColumnsMappingNoHeaderException();
                }

                CheckDuplicatedColumns(destinationColumns);

                var mapWindow = new ColumnMappingWindow(destinationSettings.ColumnMapping, columnMetadata, destinationColumns, destinationDefinition, Window.GetWindow(this));
                mapWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                // Fetch failures, cancellation, a missing header and duplicate names all end up in
                // this single error message.
                TheoMessageHelper.ShowError("There was a problem retrieving the columns for mapping.\nPlease check the details for more information.", ex);
            }
        }

        private void CheckDuplicatedColumns(IEnumerable<ResultColumn> resultColumns)
        {
            // Names are grouped with default string equality, so "Id" and "ID" count as distinct;
            // for A, B, A, A, one entry remains with Key A and Count 3.
            var duplicatedColumnNames = resultColumns
                                        .GroupBy(entityColumn => entityColumn.Name)
                                        .Where(groupedCol => groupedCol.Count() > 1)
                                        .Select(filteredCols => new { Count = filteredCols.Count(), filteredCols.Key })
                                        .ToList();

            if(duplicatedColumnNames.Any())
            {
                var duplicatedColumnList = string.Empty;
                foreach(var duplicate in duplicatedColumnNames)
                {
                    // For that example, the list becomes "[A] (3x), ", keeping the trailing comma
                    // and space.
                    duplicatedColumnList += $"[{duplicate.Key}] ({duplicate.Count}x), ";
                }
                throw new ColumnMappingAmbiguousNameException($"Duplicated column names were found in the destination file/entity, please rename them before proceeding with the mapping: {duplicatedColumnList}");
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the caller's name, so the IsColumnMappingEnabled setter raises
        /// a change for that property.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string property = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
    }
}
