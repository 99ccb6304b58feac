/*
 * Parses a semicolon-separated connection string of name=value pairs into a read-only lookup. It
 * rejects null or empty input, malformed pairs, duplicate names and a missing Url. The constructor
 * checks the raw string, then splits it, then checks the required names, in that order. ToString
 * joins the pairs back together with '=' and ';'.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace XUDataExtension
{
    public readonly struct ConnectionSettings
    {
        /// <summary>
        /// Names checked after parsing; adding a name here makes its absence throw
        /// RequiredParameterMissingException.
        /// </summary>
        private static readonly string[] RequiredParameters = new[] { "Url" };

        private readonly Dictionary<string, string> nameValuePairs;

        public string Url => nameValuePairs["Url"];
        /// <summary>
        /// An absent name throws KeyNotFoundException, so callers can test with HasParameter first.
        /// </summary>
        public string this[string name] => nameValuePairs[name];
        public bool HasParameter(string name) => nameValuePairs.ContainsKey(name);

        public ConnectionSettings(string connectionString)
        {
            ConnectionStringIsValidOrError(connectionString);
            nameValuePairs = ConnectionStringToDictionary(connectionString);
            RequiredParametersPresentOrError();
        }

        public override string ToString()
        {
            // Pairs are joined in the dictionary's enumeration order; the empty seed avoids a
            // leading separator, so Url=a and X=b give "Url=a;X=b".
            return nameValuePairs.Select(pair => pair.Key + "=" + pair.Value).Aggregate("", (acc, pairStr) => (acc == "") ? pairStr : acc + ";" + pairStr);
        }

        private void RequiredParametersPresentOrError()
        {
            foreach (var key in RequiredParameters)
            {
                if (!nameValuePairs.ContainsKey(key)) throw new RequiredParameterMissingException(key);
            }
        }

        private static void ConnectionStringIsValidOrError(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString)) throw new ArgumentException("Connection string must not be empty.");
        }
        private static Dictionary<string, string> ConnectionStringToDictionary(string connectionString)
        {
            // A trailing ';' leaves an empty segment, which then fails the pair check and throws.
            return connectionString.Split(';')
                .Select(NameValuePairsOrError)
                .Aggregate(new Dictionary<string, string>(), AddToDictionary);
        }

        private static Dictionary<string, string> AddToDictionary(Dictionary<string, string> dict, string[] pair)
        {
            // Dictionary.Add throws ArgumentException when a name repeats, so duplicate names are
            // rejected.
            dict.Add(pair[0], pair[1]);
            return dict;
        }

        private static string[] NameValuePairsOrError(string paramStr)
        {
            var pair = paramStr.Split('=');

            // A value that contains '=' splits into more than two parts and is rejected, as are
            // empty names and empty values.
            if (pair.Length != 2 || pair[0].Length == 0 || pair[1].Length == 0)
                throw new InvalidParameterException(paramStr, pair);

            return pair;
        }
    }

    public class RequiredParameterMissingException : ArgumentException
    {
        public RequiredParameterMissingException(string key) : base(message: $"The {key} parameter is required.", key)
        {
        }
    }

    public class InvalidParameterException : ArgumentException
    {
        public InvalidParameterException(string paramStr, string[] pair) :
            base(
                message: "Each parameter of the connection string must be a key/value pair but found: " + paramStr,
                pair[0].Length > 0 ? pair[0] : "")
        {
        }
    }


}
