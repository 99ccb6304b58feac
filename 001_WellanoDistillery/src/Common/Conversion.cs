/*
 * Turns a source's result columns into the columns and table a destination receives, through a
 * fixed series of optional stages: surrogate key, SAP date conversion, column encryption, then
 * column mapping. The public New overloads all reduce to a list of result columns; the private New
 * changes that list in place with the primary key and encryption transforms and then calls the
 * constructor. The constructor builds each enabled stage once, passing the column list produced by
 * one stage into the next. Convert later chains the same stage objects over a real table by
 * setting their InnerTable properties, so every call rewires these shared instances rather than
 * creating new ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Wellano.Distillery.Destinations;
using Wellano.Extractors.Common;
using Wellano.Extractors.Conversion;
using Wellano.Extractors.Encryption;
using Wellano.Extractors.Table;
using Kernel = XtractKernel.Extractors;
using Wellano.Distillery.Common.Destinations;
using System.Linq;

namespace Wellano.Distillery.Common
{    
    /// <summary>
    /// Provides conversions from a source result to the destination result.
    /// </summary>
    public sealed class Conversion
    {
        // inputs
        private readonly DestinationSettings destinationSettings;

        // conversion results; the last item is not null
        private readonly ColumnMappedResult columnMappedResult;
        /// <summary>
        /// Set only when the primary key transform enables surrogate keys; Convert makes it the
        /// innermost wrapper, directly over the input table.
        /// </summary>
        private readonly SurrogateKeyResult surrogateKeyResult;

        // partial results; converter that serve as source, not necessarily part of the final stack
        private readonly WithEncryptedColumns encryptionResult;
        /// <summary>
        /// Built with no table; Convert supplies its inner table later. GetConvertedColumns also
        /// reads its converted columns.
        /// </summary>
        private readonly SapDateToDotNet sapDateResult;

        // unconverted, converted, mapped columns
        /// <summary>
        /// The unmapped and unconverted columns of the source or null if not available.
        /// </summary>
        public IList<ResultColumn> UnconvertedColumns { get; }

        // other outputs
        /// <summary>
        /// The fully converted columns of the source or null if not available.
        /// </summary>
        public IList<ResultColumn> PlaintextColumns { get; }

        /// <summary>
        /// The encrypted session key if encryption is configured, else null.
        /// </summary>
        public byte[] EncryptedSessionKey { get; }

        /// <summary>
        /// The converter is first copied into a local, because the SapDateToDotNet constructor
        /// takes its arguments by ref.
        /// </summary>
        private SapDateToDotNet NewSapDateToDotNet(IResultTable table, IList<ResultColumn> columns)
        {
            SapDateConverter sapDateConverter = destinationSettings.SapDateConverter;
            return new SapDateToDotNet(ref table, ref columns, ref sapDateConverter);
        }

        /// <summary>
        /// The converted columns, optionally mapped.
        /// <p>This will return PlaintextColumns, despite the fact they could
        /// be encrypted in the final result!</p>
        /// </summary>
        /// <param name="convertColumnMapping"> if true, return mapped columns </param>
        public IList<ResultColumn> GetConvertedColumns(bool convertColumnMapping = true)
        {
            // Mapped columns win only when asked for and when a mapping stage exists; otherwise
            // the most-converted unmapped columns are returned.
            if (convertColumnMapping && columnMappedResult != null)
            {
                return columnMappedResult.GetResultColumns();
            }

            // note that the resulting SapDateToDotNet is discarded
            if (sapDateResult != null)
            {
                // ConvertColumns runs again on every call. Its columns already include the
                // surrogate key changes, because the constructor built this stage from the
                // surrogate key output.
                return sapDateResult.ConvertColumns().ToArray();
            }
            // Reached only when there is no SAP date stage. Surrogate key columns come next, then
            // the raw unconverted columns.
            if (surrogateKeyResult != null)
            {
                return surrogateKeyResult.GetResultColumns();
            }
            return UnconvertedColumns;
        }

        /// <summary>
        /// Convert the specified table using this conversion object.
        /// </summary>
        /// <param name="unconvertedTable"> the table to convert </param>
        /// <returns> a new result table that converts the input </returns>
        public IResultTable Convert(IResultTable unconvertedTable)
        {
            // The wrapping order matches the order in which the constructor derived the columns.
            // For example, with a surrogate key and a mapping only, the result is
            // columnMappedResult over surrogateKeyResult over the input table.
            IResultTable next = unconvertedTable;
            if(surrogateKeyResult != null)
            {
                // The surrogate key stage always reads the raw input, even if the other stages are
                // skipped.
                surrogateKeyResult.InnerTable = unconvertedTable;
                next = surrogateKeyResult;
            }
            if (sapDateResult != null)
            {
                sapDateResult.InnerTable = next;
                next = sapDateResult;
            }
            if (encryptionResult != null)
            {
                encryptionResult.InnerTable = next;
                next = encryptionResult;
            }
            if (columnMappedResult != null)
            {
                columnMappedResult.InnerTable = next;
                next = columnMappedResult;
            }
            // With no stage enabled, the input table is returned unchanged.
            return next;
        }

        /// <summary>
        /// sourceName is not an in parameter, because it is passed by ref to SurrogateKeyResult,
        /// and an in parameter cannot be passed by ref.
        /// </summary>
        private Conversion(
            in DestinationSettings destinationSettings,
            in IDestinationDefinition destinationDefinition,
            in IList<ResultColumn> unconvertedColumns,
            in ColumnMapping columnMapping,
            in PrimaryKeyTransform primaryKeyTransform,
            in string publicKeyXml,
            string sourceName
        ) {
            // save
            this.destinationSettings = destinationSettings;

            // convert
            this.UnconvertedColumns = unconvertedColumns;

            // apply surrogate key and SAP date conversion
            IList<ResultColumn> mappedColumns = new List<ResultColumn>(unconvertedColumns);
            // A null primary key transform counts as disabled.
            if (primaryKeyTransform?.IsSurrogateKeyEnabled ?? false)
            {
                // Works on a copy of the unconverted list, so UnconvertedColumns still holds the
                // original list.
                this.surrogateKeyResult = new SurrogateKeyResult(ref mappedColumns, ref sourceName);
                mappedColumns = surrogateKeyResult.GetResultColumns();
            }
            if (destinationSettings.SapDateConverter.IsEnabled)
            {
                // The table is null here; Convert attaches the actual inner table.
                sapDateResult = NewSapDateToDotNet(table: null, mappedColumns);
                mappedColumns = sapDateResult.ConvertColumns().ToArray();
            }

            ColumnEncryptor columnEncryptor;
            byte[] sessionKey;
            // PlaintextColumns is computed before columnMappedResult is assigned.
            // GetConvertedColumns therefore skips the mapping branch and returns the SAP date,
            // surrogate key or unconverted columns.
            if (publicKeyXml != null)
            {
                // calculate plaintext columns
                this.PlaintextColumns = GetConvertedColumns(true);

                // The session key comes back as an out value and is kept as EncryptedSessionKey
                // for the caller.
                columnEncryptor = ColumnEncryptor.New(publicKeyXml, out sessionKey);
                this.EncryptedSessionKey = sessionKey;

                IResultTable encryptionResultTable = null; // destination interface will set this to sapDateResult later
                this.encryptionResult = new WithEncryptedColumns(ref encryptionResultTable, ref mappedColumns, columnEncryptor);
            }

            // Mapping needs all four conditions: the destination supports it, the mapping is set,
            // it is enabled and it has at least one entry.
            if (destinationDefinition is IDestinationColumnMappable columnMappable && columnMapping != null && columnMapping.IsEnabled &&
                columnMapping.Mappings.Any())
            {
                // The names of columns that already exist in the destination entity are passed to
                // the mapping.
                IList<string> preExistingNames = columnMappable.GetExistingEntityColumns(destinationSettings)
                    .Select(resultColumn => resultColumn.Name).ToArray();
                // Built from the columns as they stand after the surrogate key, SAP date and
                // encryption stages.
                this.columnMappedResult = new ColumnMappedResult(
                    mappedColumns,
                    columnMapping,
                    preExistingNames
                );
            }
        }

        /// <summary>
        /// The transforms change the shared column list in place before the constructor copies it:
        /// primary key flags first, then encryption.
        /// </summary>
        private static Conversion New(in PrimaryKeyTransform primaryKeyTransform, in EncryptionTransform encryptionTransform,
            in IDestinationDefinition destinationDefinition,
            in DestinationSettings destinationSettings,
            in IList<ResultColumn> unconvertedColumns, in string sourceName)
        {
            // This sets each column's IsPrimaryKey to whether it is selected; a null transform
            // leaves the flags as they are.
            primaryKeyTransform?.Transform(unconvertedColumns);

            string publicKeyXml;
            if (encryptionTransform == null)
            {
                publicKeyXml = null;
            }
            else
            {
                // With encryption requested, a missing public key fails here, before the
                // encryption transform touches the columns.
                publicKeyXml = destinationDefinition.PubKey ?? throw new InvalidOperationException("No public key for column encryption found in destination.");
                encryptionTransform.Transform(unconvertedColumns);
            }
            return new Conversion(
                destinationSettings,
                destinationDefinition,
                unconvertedColumns,
                destinationSettings.ColumnMapping,
                primaryKeyTransform,
                publicKeyXml,
                sourceName
            );
        }

        public static Conversion New(
            in IExtractionDefinition extractionDefinition,
            in PrimaryKeyTransform primaryKeyTransform, in EncryptionTransform encryptionTransform,
            in IDestinationDefinition destinationDefinition,
            in DestinationSettings destinationSettings, in string sourceName)
        {
            // ToList produces a mutable list, which the in-place transforms need.
            IList<ResultColumn> unconvertedColumns = extractionDefinition.NewResultColumns(destinationSettings.ColumnNameConverter).ToList();
            return New(primaryKeyTransform, encryptionTransform,destinationDefinition, destinationSettings, unconvertedColumns, sourceName);
        }

        public static Conversion New(
            in Kernel.DataTableMetadata kernelMetadata,
            in PrimaryKeyTransform primaryKeyTransform, in EncryptionTransform encryptionTransform,
            in IDestinationDefinition destinationDefinition,
            in DestinationSettings destinationSettings, in string sourceName)
        {
            // The kernel metadata's table name becomes the name prefix of every column.
            var unconvertedColumns = ExtractionInterfaceInterop.KernelMetadataToResultColumns(kernelMetadata, destinationSettings.ColumnNameConverter);
            return New(primaryKeyTransform, encryptionTransform, destinationDefinition, destinationSettings, unconvertedColumns, sourceName);
        }

        public static Conversion New(
            in Kernel.IDefinition kernelDefinition,
            in PrimaryKeyTransform primaryKeyTransform, in EncryptionTransform encryptionTransform,
            in IDestinationDefinition destinationDefinition,
            in DestinationSettings destinationSettings, in string sourceName)
        {
            // Builds the metadata from the definition and delegates to the metadata overload.
            var kernelMetadata = kernelDefinition.CreateResultMetadata();
            return New(kernelMetadata, primaryKeyTransform, encryptionTransform, destinationDefinition, destinationSettings, sourceName);
        }
    }
}
