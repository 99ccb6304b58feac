/*
 * Builds the server's REST URLs from a base URL and the current command text, fetches them through
 * an IHttpStreamReaderProvider and parses the JSON replies. Every URL except QueryUrl escapes the
 * extraction name as a data string; QueryUrl escapes the whole query string. StatusUrl depends on
 * the timestamp header of the most recent response the provider received.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wellano.Json;

namespace XUDataExtension {
	public class XuMetadataApi {
		readonly IHttpStreamReaderProvider streamProvider;
		string lastXuTimestamp = string.Empty;

		public string LastXuTimestamp
		{
			get
			{
				// If the latest response lacks X-XU-Timestamp, the value seen earlier is returned,
				// so the timestamp survives requests that omit it.
				var header = streamProvider.LastRequestResponseHeaders.FirstOrDefault( item => item.Key == "X-XU-Timestamp" );
				if (header.Value == null) return lastXuTimestamp;

				lastXuTimestamp = header.Value;
				return lastXuTimestamp;
			}
		}

		public CommandText CommandText { get; set; } = new CommandText();
		public RsDataParametersCollection DynamicQueryParameters { get; set; } = new RsDataParametersCollection();
		public const string DestinationName = "SqlServerReportingServices";
		readonly string baseUrl;

		/// <summary>
		/// EscapeDataString also encodes reserved characters, e.g. "a b/c" becomes "a%20b%2Fc", so
		/// a name cannot split the path.
		/// </summary>
		string ExtractionName => Uri.EscapeDataString( CommandText.ExtractionName );

		/// <summary>
		/// The query string is escaped here; other URLs escape ExtractionName as a data string.
		/// </summary>
		public string QueryUrl => baseUrl + EscapeUriString();

		public string ColumnsUrl => $"{baseUrl}config/extractions/{ExtractionName}/result-columns";

		public string ExtractionsUrl => $"{baseUrl}config/extractions/?destinationType={DestinationName}";

		public string ParametersUrl => $"{baseUrl}config/extractions/{ExtractionName}/parameters";

		public string StatusUrl => $"{baseUrl}status/?name={ExtractionName}&timestamp={LastXuTimestamp}";

		public IList< XuExtraction > Extractions()
		{
			using (var reader = streamProvider.GetStreamReader( ExtractionsUrl )) {
				return ReadXuJsonApiArrayDocument< XuExtraction >( new JsonReader( reader ) );
			}
		}

		public IList< ExtractionColumn > Columns()
		{
			using (var reader = streamProvider.GetStreamReader( ColumnsUrl )) {
				return ReadXuJsonApiArrayDocument< ExtractionColumn >( new JsonReader( reader ) );
			}
		}

		public XuRuntimeParameterCollection Parameters()
		{
			using (var reader = streamProvider.GetStreamReader( ParametersUrl )) {
				return new JsonReader( reader ).ReadObject< XuRuntimeParameterCollection >();
			}
		}

		/// <summary>
		/// Each read of LastExtractionStatus sends a new request; success means the raw body is
		/// exactly this string.
		/// </summary>
		public bool LastExtractionWasSuccessful => LastExtractionStatus == "FinishedNoErrors";

		public string LastExtractionStatus
		{
			get
			{
				using (var reader = streamProvider.GetStreamReader( StatusUrl )) {
					return reader.ReadToEnd();
				}
			}
		}

		public XuMetadataApi( IHttpStreamReaderProvider streamProvider, string baseUrl )
		{
			this.streamProvider = streamProvider;
			this.baseUrl = baseUrl;
		}

		/// <summary>
		/// Expects an object whose first member holds the array; an object with no member yields an
		/// empty list.
		/// </summary>
		IList< T > ReadXuJsonApiArrayDocument< T >( JsonReader reader ) where T : IJsonSerializable, new()
		{
			reader.ReadObjectStart();
			var name = reader.ReadName();

			return name == null ? new List< T > () : reader.ReadObjects< T >();
		}

		string EscapeUriString()
		{
			var escaped = Uri.EscapeUriString( CommandText.ToQueryString( DynamicQueryParameters ) );
			// EscapeUriString leaves '#' untouched, and a '#' would start a URL fragment, so it is
			// encoded by hand.
			return escaped.Replace( "#", "%23" );
		}
	}
}
