using System.ComponentModel;
using System.Runtime.CompilerServices;

using Wellano.Extractors.Common;

namespace Wellano.Distillery.Common.Destinations {
    public class ColumnMappingWindowRow : INotifyPropertyChanged {
        private ResultColumn sourceColumn;
        public ResultColumn SourceColumn {
            // Returns null while IsSourceNull is true, even if a column is still stored. A new row
            // reports IsSourceNull as true until a column is assigned.
            get { return IsSourceNull ? null : sourceColumn; }
            set {
                // The flag is set and announced before the field changes.
                IsSourceNull = value == null;
                sourceColumn = value;
                OnPropertyChanged();
            }
        }

        public ResultColumn DestinationColumn { get; }

        private bool isSourceNull = true;
        public bool IsSourceNull {
            get { return isSourceNull; }
            set {
                isSourceNull = value;
                OnPropertyChanged();
            }
        }


        public ColumnMappingWindowRow(ResultColumn destinationColumn) {
            DestinationColumn = destinationColumn;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string property = "") {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
