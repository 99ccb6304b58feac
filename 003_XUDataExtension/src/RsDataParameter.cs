/*
 * Parameter whose name and value can both be changed and both start as empty strings.
 */
using Microsoft.ReportingServices.DataProcessing;

namespace XUDataExtension
{
    public class RsDataParameter : IDataParameter
    {
        public string ParameterName { get; set; } = "";
        public object Value { get; set; } = "";
    }
}
