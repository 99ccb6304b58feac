/*
 * Extends the script evaluator so that scripts can read the current source and extraction.
 * Initialization publishes them as the Source and Extraction variables. For table extractions
 * only, it also adds a TableExtraction object that exposes the effective WHERE clause.
 */
using System;
using System.Linq;
using Wellano.Extractors.Table;
using Wellano.Persistence;
using XtractKernel.Scripting;

namespace Wellano.Distillery.Destinations
{
    public sealed class GeneralScriptEvaluator: XtractScriptEvaluator
    {
        private readonly SourceInfo source;
        private readonly ExtractionInfo extraction;

        public GeneralScriptEvaluator(SourceInfo source, ExtractionInfo extraction)
        {
            this.source = source;
            this.extraction = extraction;
        }

        protected override void InitializeInternal()
        {
            base.InitializeInternal();
            Interpreter.SetVariable( "Source", source );
            Interpreter.SetVariable( "Extraction", extraction );
            // The cast below needs a table definition. A table extraction without one fails here
            // with ArgumentNullException when the evaluator is initialized.
            if( extraction.Type == ExtractionType.Table )
            {
                if( extraction.ExtractionDefinition is null )
                {
                    throw new ArgumentNullException( nameof(extraction.ExtractionDefinition) );
                }

                Interpreter.SetVariable( "TableExtraction",
                    new TableExtractionScriptingFields( (TableExtractionDefinition) extraction.ExtractionDefinition ) );
            }
        }
    }

    internal class TableExtractionScriptingFields
    {
        public string WhereClause { get; }

        public TableExtractionScriptingFields(TableExtractionDefinition definition)
        {
            if( definition is null )
            {
                throw new ArgumentNullException( nameof(definition) );
            }
            
            // Explicit WhereClause text takes precedence. The clause is built from the where
            // blocks only when that text is null or empty and blocks exist; otherwise the text is
            // kept, even if it is empty.
            if( string.IsNullOrEmpty( definition.WhereClause ) && definition.WhereBlocks.Any() )
            {
                WhereClause = definition.WhereBlocks.ToWhereClause();
            }
            else
            {
                WhereClause = definition.WhereClause;
            }
        }
    }
}
