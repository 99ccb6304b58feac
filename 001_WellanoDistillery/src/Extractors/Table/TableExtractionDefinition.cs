using System.Collections.Generic;
using System.Linq;
using Wellano.Extractors.Common;
using Wellano.Extractors.Conversion;

namespace Wellano.Extractors.Table
{
    /// <summary>
    /// Definition of a table extraction; the program that runs it gives its columns.
    /// </summary>
    public abstract class TableExtractionDefinition : IExtractionDefinition
    {
        /// <summary>
        /// The where clause as text; when empty, the where blocks stand for it.
        /// </summary>
        public string WhereClause { get; set; }

        public WhereBlockList WhereBlocks { get; } = new WhereBlockList();

        public abstract IEnumerable<ResultColumn> NewResultColumns(ColumnNameConverter columnNameConverter);
    }

    /// <summary>
    /// One part of a where clause, e.g. "MANDT = '100'" or "AND MATNR LIKE 'A%'".
    /// </summary>
    public sealed class WhereBlock
    {
        public WhereBlock(string text) => Text = text;

        public string Text { get; }
    }

    public sealed class WhereBlockList : List<WhereBlock>
    {
        /// <summary>
        /// The blocks' texts in order, joined by blanks.
        /// </summary>
        public string ToWhereClause() => string.Join(" ", this.Select(block => block.Text));
    }
}

// Named by usings in 001 (InactiveSerialNumbers); none of their types is called.
namespace Wellano.Extractors.Table.Sap { }
namespace Wellano.Extractors.Entities { }
