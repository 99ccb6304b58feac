using System;

namespace XUDataExtension {
	public class QueryException : Exception {
		/// <summary>
		/// Uses only the top-level message, so an inner cause such as a TLS handshake failure is
		/// lost; prefer NestedQueryException when that matters.
		/// </summary>
		public QueryException( string activity, Exception e, string url ) : base($"There was an error updating the list of {activity}: {e.Message} ({e.GetType().Name})\r\nAttempted query: {url}")
		{
		}
	}

	///
	/// <summary>
	/// This exception should be used if an associated inner exception could provide helpful information for debugging 
	///
	/// <para> Using this can be helpful for exposing issues such as when a SSL/TLS secure channel cannot be created. Failing to
	/// use this exception for this issue would result in the actual issue being difficult to determine </para>
	/// </summary>
	public class NestedQueryException : Exception {
		public NestedQueryException( string activity, Exception e, string url )
			: base($"There was an error updating the list of {activity}: {CollectNestedMessages( e )} ({e.GetType().Name})\r\nAttempted query: {url}")
		{
		}

		/// <summary>
		/// Walks the InnerException chain outermost first; each message gets a leading space and a
		/// trailing period, and a null start yields an empty string.
		/// </summary>
		static string CollectNestedMessages( Exception e )
		{
			var nestedExceptionMessages = string.Empty;
			while (e != null) {
				nestedExceptionMessages += " " + e.Message + ".";
				e = e.InnerException;
			}

			return nestedExceptionMessages;
		}
	}
}
