/*
 * Tests the position map that reorders result columns from source order to destination order. The
 * map applies to a DataTable, to its column collection and to kernel table metadata; it survives
 * an XML round trip and shifts when columns are appended or removed. Every test table holds one
 * row whose cells are the lowercased column names, so a moved cell shows whether the data followed
 * its column.
 */
using System;
using System.Data;
using System.Linq;
using ERPConnect;
using Wellano.Distillery.Common;
using XtractKernel.Extractors;
using Xunit;

namespace Wellano.Tests.Distillery
{
    public class ColumnPositionTransformationTests
    {
        private static string[] Names(DataTable table) => table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();

        private static DataTable NewTable(params string[] names)
        {
            var table = new DataTable();
            foreach (string name in names) table.Columns.Add(name);
            // For columns A, B, C the single row holds a, b, c.
            table.Rows.Add(names.Select(n => (object)n.ToLower()).ToArray());
            return table;
        }

        /// <summary>Moves A, B, C to C, A, B.</summary>
        private static ColumnPositionTransformation NewRotation()
        {
            // The calls are SetColumnPosition(source, destination): A goes to 1, B to 2 and C to
            // 0.
            var transformation = new ColumnPositionTransformation(3);
            transformation.SetColumnPosition(0, 1);
            transformation.SetColumnPosition(1, 2);
            transformation.SetColumnPosition(2, 0);
            return transformation;
        }

        [Fact]
        public void ColumnsAreReorderedAndTheMapRoundTripsThroughXml()
        {
            // The map is rebuilt from its own XML before use, so the assertions also cover
            // serialization.
            var transformation = new ColumnPositionTransformation(NewRotation().GenerateXML());
            var table = NewTable("A", "B", "C");

            transformation.TransformToDestination(table);

            Assert.Equal(new[] { "C", "A", "B" }, Names(table));
            // The cell moves with its column, and the row state stays Added after the reordering.
            Assert.Equal("c", table.Rows[0]["C"]);
            Assert.Equal(DataRowState.Added, table.Rows[0].RowState);
            // GetSource(0) is 2 because C lands at destination 0, and GetDestination(1) is 2
            // because B goes to 2.
            Assert.Equal(2, transformation.GetSource(0));
            Assert.Equal(2, transformation.GetDestination(1));
        }

        [Fact]
        public void MetadataIsCopiedInDestinationOrder()
        {
            // Only A is a primary key, so after the rotation the key flag and A's description must
            // sit at index 1.
            var metadata = new DataTableMetadata("MARA", 3, true);
            foreach (string name in new[] { "A", "B", "C" })
                metadata.AddColumn(new ColumnMetadata(name, name + " text", AbapType.Character, 4, 0, name == "A"));

            // The metadata overload returns columns in destination order and keeps the table name
            // and string-format flag.
            DataTableMetadata result = NewRotation().TransformToDestination(metadata);

            Assert.Equal(new[] { "C", "A", "B" }, result.Columns.Select(c => c.Name));
            Assert.Equal("A text", result.Columns[1].Description);
            Assert.True(result.Columns[1].IsPrimaryKey);
            Assert.Equal("MARA", result.TableName);
            Assert.True(result.IsABAPStringFormat);
        }

        [Fact]
        public void AppendAndRemoveShiftTheOtherColumns()
        {
            // Appending at source 1 pushes B and C to sources 2 and 3, and the new column takes
            // the last destination.
            var transformation = NewRotation();

            transformation.AppendColumn(1);   // a column D is selected at source 1: A D B C -> C A B D
            var table = NewTable("A", "D", "B", "C");
            transformation.TransformToDestination(table.Columns);
            Assert.Equal(new[] { "C", "A", "B", "D" }, Names(table));

            transformation.RemoveColumn(0);   // A goes: D B C -> C B D
            table = NewTable("D", "B", "C");
            // Removing source 0 moves the other sources down by one and closes the gap in
            // destinations, leaving D, B, C mapped to 2, 1, 0.
            transformation.TransformToDestination(table.Columns);
            Assert.Equal(new[] { "C", "B", "D" }, Names(table));
        }

        [Fact]
        public void UnmappedAndInvalidMapsThrow()
        {
            // Only source 0 of two is mapped, so the map is incomplete.
            var transformation = new ColumnPositionTransformation(2);
            transformation.SetColumnPosition(0, 1);

            // An incomplete map can't be written, and the unmapped source 1 has no destination.
            // Source 2 is out of range for a map of size 2.
            Assert.Throws<InvalidOperationException>(() => transformation.GenerateXML());
            Assert.Throws<InvalidOperationException>(() => transformation.GetDestination(1));
            Assert.Throws<ArgumentOutOfRangeException>(() => transformation.SetColumnPosition(2, 0));
            // The XML constructor rejects any type other than positionMap and a source element
            // without its destination.
            Assert.Throws<ArgumentException>(() => new ColumnPositionTransformation("<transformation type=\"other\"/>"));
            Assert.Throws<ArgumentException>(() => new ColumnPositionTransformation("<transformation type=\"positionMap\"><source>0</source></transformation>"));
        }
    }
}
