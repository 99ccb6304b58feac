/*
 * Parameters kept in the order they are added.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.ReportingServices.DataProcessing;

namespace XUDataExtension
{
    public class RsDataParametersCollection : IDataParameterCollection
    {
        public IEnumerable<IDataParameter> Items => list;

        public IEnumerator GetEnumerator() => list.GetEnumerator();

        /// <summary>
        /// Returns the index the new parameter takes, which is the count before adding, so the
        /// first Add returns 0.
        /// </summary>
        public int Add(IDataParameter parameter)
        {
            var result = list.Count;
            list.Add(parameter);
            return result;
        }

        private readonly List<IDataParameter> list = new List<IDataParameter>();
    }
}
