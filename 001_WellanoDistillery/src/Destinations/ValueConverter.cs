/*
 * Serves as a base for converters that look up each column's name and result type by position. The
 * constructor copies both into arrays, which later changes to the list do not affect. Subclasses
 * convert each value by column index.
 */
using System;
using System.Collections.Generic;
using Wellano.Extractors.Common;
using static ERPConnect.AbapType;

namespace Wellano.Distillery.Destinations
{
    public abstract class ValueConverter : IConverter
    {
        protected ValueConverter(IList<ResultColumn> columns)
        {
            var count = columns.Count;
            ColumnNames = new string[count];
            ResultTypes = new ResultType[count];

            for (var i = 0; i < count; i++)
            {
                var column = columns[i];
                ColumnNames[i] = column.Name;
                ResultTypes[i] = column.ResultType;
            }
        }

        protected ResultType[] ResultTypes { get; }

        protected string[] ColumnNames { get; }

        public abstract object Convert(int columnIndex, object value);

        /// <summary>
        /// This AbapType overload is not offered here and always throws NotSupportedException.
        /// </summary>
        public object Convert(object value, ERPConnect.AbapType abapType, bool isDate) => throw new NotSupportedException();
    }
}
