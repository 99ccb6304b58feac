using System.Collections.Generic;
using Wellano.Distillery.Common.Destinations;
using Wellano.Extractors.Common;
using Xunit;

namespace Wellano.Tests.DistilleryControls
{
    public class ColumnMappingWindowRowTests
    {
        /// <summary>
        /// The "not mapped" flag hides a stored source column without dropping it, and assigning a
        /// source (or none) sets the flag; the grid and its combo box follow both through PropertyChanged.
        /// </summary>
        [Fact]
        public void NotMappedFlagFollowsTheSourceAndHidesIt()
        {
            var source = new ResultColumn("MATNR", "Material", "", ResultType.String, 18, 0);
            var row = new ColumnMappingWindowRow(new ResultColumn("MATERIAL", "", "", ResultType.String, 18, 0));
            var changed = new List<string>();
            row.PropertyChanged += (sender, args) => changed.Add(args.PropertyName);
            Assert.True(row.IsSourceNull);

            row.SourceColumn = source;
            Assert.False(row.IsSourceNull);
            Assert.Same(source, row.SourceColumn);

            row.IsSourceNull = true;
            Assert.Null(row.SourceColumn);
            row.IsSourceNull = false;
            Assert.Same(source, row.SourceColumn);

            row.SourceColumn = null;
            Assert.True(row.IsSourceNull);
            Assert.Equal(new[] { "IsSourceNull", "SourceColumn", "IsSourceNull", "IsSourceNull", "IsSourceNull", "SourceColumn" }, changed);
        }
    }
}
