using System;
using System.Data;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml;
using Wellano.Common;
using XtractKernel.Extractors;

namespace Wellano.Distillery.Common
{
    /// <summary>
    /// This class holds a 2-tuple of integers with bijective mapping between them.
    /// Both values represent column positions. The first one is the "source",
    /// the second one is the "destination". Not all columns need to be involved
    /// in the mapping. (However, no column can be source or destination twice.)
    /// <p>
    /// By convention, the source refers to the "columns" array passed into
    /// IDestinationExtractor.Extract.
    /// </p>
    /// </summary>
    public class ColumnPositionTransformation
    {        
        private int?[] sourceColumns;
        private int?[] destinationColumns;

        /// <summary>
        /// All positions start unmapped (null), so the check helpers throw until every destination
        /// is given a source.
        /// </summary>
        public ColumnPositionTransformation(int columnCount)
        {
            this.sourceColumns = new int?[columnCount];
            this.destinationColumns = new int?[columnCount];
        }

        /// <summary>
        /// Parses a fragment of repeated transformation elements, each with one source and one
        /// destination child. A later source or destination element overrides an earlier one in the
        /// same transformation.
        /// </summary>
        public ColumnPositionTransformation(String xml)
        {
            var sourcePositions = new System.Collections.Generic.List<int>();
            var destinationPositions = new System.Collections.Generic.List<int>();
            var readerSettings = new XmlReaderSettings();
            readerSettings.ConformanceLevel = ConformanceLevel.Fragment;
            using (TextReader stringReader = new StringReader(xml))
            using (XmlReader xmlReader = XmlReader.Create(stringReader, readerSettings))
            {
                while (!xmlReader.EOF)
                {
                    int? source = null;
                    int? destination = null;

                    // This check also runs on the first iteration, so leading whitespace or other
                    // nodes before the first element cause a failure.
                    if (!xmlReader.IsStartElement("transformation"))
                    {
                        throw new ArgumentException("XML is not valid: expected 'transformation' element", nameof(xml));
                    }
                    if (xmlReader.GetAttribute("type") != "positionMap")
                    {
                        throw new ArgumentException("XML is not valid: expected 'type=\"positionMap\"", nameof(xml));
                    }

                    xmlReader.ReadStartElement(); // skip transformation element

                    while (xmlReader.IsStartElement())
                    {
                        if (xmlReader.IsStartElement("source"))
                        {
                            // int.Parse uses the current culture, while GenerateXML writes
                            // destinations with the invariant culture.
                            source = int.Parse(xmlReader.ReadElementString());
                        }
                        else if (xmlReader.IsStartElement("destination"))
                        {
                            destination = int.Parse(xmlReader.ReadElementString());
                        }
                        else
                        {
                            throw new ArgumentException("XML is not valid: expected 'source' or 'destination'  element", nameof(xml));
                        }
                    }

                    if (source == null)
                    {
                        throw new ArgumentException("XML is not valid: 'source' element missing", nameof(xml));
                    }
                    if (destination == null)
                    {
                        throw new ArgumentException("XML is not valid: 'destination' element missing", nameof(xml));
                    }

                    sourcePositions.Add(source.Value);
                    destinationPositions.Add(destination.Value);

                    xmlReader.ReadEndElement(); // transformation
                }
            }

            // The array size equals the number of entries, so positions must be within 0 to
            // count-1. For example, 3 entries allow positions 0 to 2; a position of 3 throws
            // IndexOutOfRangeException.
            this.sourceColumns = new int?[destinationPositions.Count];
            this.destinationColumns = new int?[destinationPositions.Count];

            for (int i = 0; i < destinationPositions.Count; i++)
            {
                this.sourceColumns[destinationPositions[i]] = sourcePositions[i];
                this.destinationColumns[sourcePositions[i]] = destinationPositions[i];
            }
        }
        
        /// <summary>
        /// The column count including the currently unmapped columns.
        /// </summary>        
        public int ColumnCount => sourceColumns.Length;

        /// <summary>
        /// Map the specified source position to the specified destination position.
        /// The move is applied immediately.
        /// </summary>
        public void SetColumnPosition(int source, int destination)
        {
            // Only source is range-checked; an out-of-range destination throws
            // IndexOutOfRangeException from the array instead.
            if (source < 0 || source >= sourceColumns.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(source), "Source position must be greater or equal to 0 and less than the source table column count");
            }

            // Any old pairing of this source or destination is not cleared, so remapping can leave
            // a stale back-reference.
            this.sourceColumns[destination] = source;
            this.destinationColumns[source] = destination;
        }

        /// <summary>
        /// Simulates a column being selected at the end. This allows mapping
        /// columns named by the user. The "source" position does not change. 
        /// The "destination" of both columns changes, but other columns are unaffected.
        /// Has no effect in subsequently mapped columns as those are defined after
        /// appending this one.
        /// </summary>
        public void AppendColumn(int source)
        {
            // Example: with 3 columns, AppendColumn(1) gives 4. The new column takes destination
            // 3, and old sources 1 and 2 become sources 2 and 3.
            var newSourceColumns = new int?[sourceColumns.Length + 1];
            var newDestinationColumns = new int?[destinationColumns.Length + 1];

            // Columns at left are unaffected 
            for (int i = 0; i < source; i++)
            {
                newDestinationColumns[i] = destinationColumns[i];

                if (destinationColumns[i] != null)
                {
                    // Map identically original destination columns
                    newSourceColumns[destinationColumns[i].Value] = i;
                }
            }

            // Put new column right after sources
            newDestinationColumns[source] = destinationColumns.Length;
            // The new column's destination is the old column count, which is the last slot of the
            // grown array.
            newSourceColumns[destinationColumns.Length] = source;

            // Columns at right (including the original column at the source position) are pushed to the right 
            for (int i = source; i < destinationColumns.Length; i++)
            {
                newDestinationColumns[i + 1] = destinationColumns[i];

                if (destinationColumns[i] != null)
                {
                    // Advance destinations by one step to the right
                    newSourceColumns[destinationColumns[i].Value] = i + 1;
                }
            }

            sourceColumns = newSourceColumns;
            destinationColumns = newDestinationColumns;
        }

        /// <summary>
        /// Removes a source column and shifts the positions of the columns after it.
        /// </summary>
        public void RemoveColumn(int removedSource)
        {
            // Throws if the removed source has no destination.
            var removedDestination = GetDestination(removedSource);
            var newColumnCount = sourceColumns.Length - 1;
            var newSourceColumns = new int?[newColumnCount];
            var newDestinationColumns = new int?[newColumnCount];

            for (var s = 0; s < removedSource; ++s)
            {
                if (destinationColumns[s] == null)
                {
                    //removed
                    continue;
                }

                var oldDestination = destinationColumns[s].Value;
                var newDestination = oldDestination;

                // Destinations at or after the removed one shift left by one. For example,
                // removing the column at destination 2 moves destination 3 to 2 and leaves
                // destination 1 as it is.
                if (!(removedDestination > oldDestination))
                {
                    --newDestination;
                }

                newDestinationColumns[s] = newDestination;
                newSourceColumns[newDestination] = s;
            }//end for

            // Sources after the removed one move down by one index, read from s + 1.
            for (var s = removedSource; s < newColumnCount; ++s)
            {
                var sNext = s + 1;
                if (destinationColumns[sNext] == null)
                {
                    //removed
                    continue;
                }

                var oldDestination = destinationColumns[sNext].Value;
                var newDestination = oldDestination;

                if (!(removedDestination > oldDestination))
                {
                    --newDestination;
                }

                newDestinationColumns[s] = newDestination;
                newSourceColumns[newDestination] = s;
            }//end for

            sourceColumns = newSourceColumns;
            destinationColumns = newDestinationColumns;
        }

        /// <summary>
        /// Get the source of the specified destination in this mapping or throws an exception.
        /// </summary>
        /// <param name="destination"> the destination position parameter </param>
        /// <returns> the matching source position </returns>
        /// <exception cref="InvalidOperationException"> if there is no mapping to this destination in this object </exception>
        public int GetSource(int destination)
        {
            int? source = this.sourceColumns[destination];
            if (source == null)
            {
                throw new InvalidOperationException("Destination column " + destination + " has no source");
            }

            return source.Value;
        }

        /// <summary>
        /// Get the destination of the specified source in this mapping or throws an exception.
        /// </summary>
        /// <param name="source"> the source position parameter </param>
        /// <returns> the matching destination position </returns>
        /// <exception cref="InvalidOperationException"> if there is no mapping from this source in this object </exception>
        public int GetDestination(int source)
        {
            int? destination = this.destinationColumns[source];
            if (destination == null)
            {
                throw new InvalidOperationException("Source column " + source + " has no destination");
            }

            return destination.Value;
        }

        /// <summary>
        /// Transform the given DataTable so it matches the destination columns order.
        /// Has no effect on the data within the table.
        /// </summary>
        /// <param name="sourceTable"> a table matching the source columns </param>
        public void TransformToDestination(DataTable sourceTable)
        {
            TransformToDestination(sourceTable.Columns);
        }
        
        /// <summary>
        /// Transform the given DataColumnCollection and its source DataTable so the table matches the destination columns order.
        /// </summary>
        // hack to move a column to any position in a DataTable
        public void TransformToDestination(DataColumnCollection columns)
        {
            // Every destination must have a source, or Value would throw on a null entry below.
            CheckSources();

            DataColumn[] sortedColumns = new DataColumn[columns.Count];
            columns.CopyTo(sortedColumns, 0);

            // Columns are placed in increasing destination order from a snapshot of the original
            // order, so each SetOrdinal call leaves the slots already filled in place.
            for (int i = 0; i < sourceColumns.Length; i++)
            {
                sortedColumns[sourceColumns[i].Value].SetOrdinal(i);
            }
        }

        /// <summary>
        /// Get a new metadata object that matches the columns of the source table in the destination order.
        /// </summary>
        /// <param name="metadata"> the metadata of the source table </param>
        /// <returns>
        ///  a copy of the metadata with the columns in destination order </returns>
        public DataTableMetadata TransformToDestination(DataTableMetadata metadata)
        {
            CheckSources();

            var destinationMetadata = new DataTableMetadata(metadata.TableName, metadata.Columns.Count, metadata.IsABAPStringFormat);
            for (int i = 0; i < sourceColumns.Length; i++)
            {
                var sourceColumn = metadata.Columns[sourceColumns[i].Value];
                destinationMetadata.AddColumn(new ColumnMetadata(sourceColumn.Name, sourceColumn.Description, sourceColumn.ABAPType, sourceColumn.Length, sourceColumn.DecimalCount, sourceColumn.IsPrimaryKey));
            }
            return destinationMetadata;
        }

        /// <summary>
        /// Generate XML matching what <seealso cref="ColumnPositionTransformation(String)"/> expects.
        /// </summary>
        /// <returns> XML </returns>
        public string GenerateXML()
        {
            // The check ensures that no "source" element is written with an empty value, which the
            // parser would reject.
            CheckSources();

            var stringBuilder = new System.Text.StringBuilder();
            var xmlSettings = new XmlWriterSettings();
            xmlSettings.ConformanceLevel = ConformanceLevel.Fragment;
            xmlSettings.Encoding = Wellano.Common.Encoding.Utf8NoPreamble.Instance;
            xmlSettings.Indent = true;
            xmlSettings.OmitXmlDeclaration = true;
            using (var xmlWriter = XmlWriter.Create(stringBuilder, xmlSettings))
            {
                for (int i = 0; i < sourceColumns.Length; i++)
                {
                    xmlWriter.WriteStartElement("transformation");
                    xmlWriter.WriteAttributeString("type", "positionMap");
                    // The source is written with the current culture, while the destination uses
                    // the invariant culture.
                    xmlWriter.WriteElementString("source", sourceColumns[i].ToString());
                    xmlWriter.WriteElementString("destination", i.ToString(CultureInfo.InvariantCulture));
                    xmlWriter.WriteEndElement();
                }
            }
            return stringBuilder.ToString();
        }

        private void CheckSources()
        {
            for (int i = 0; i < sourceColumns.Length; i++)
            {
                GetSource(i);
            }
        }
    }
}
