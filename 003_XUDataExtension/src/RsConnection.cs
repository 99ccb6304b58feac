/*
 * Sends authenticated HTTP GET requests and returns each response body as a text reader. Every
 * request rebuilds its authorization header from the current properties: Kerberos from a stored
 * Windows identity, basic credentials, or none. When IntegratedSecurity is set, Open must run
 * before other requests, because it captures the identity the Kerberos header needs, then probes
 * the server once. The response headers of the latest request are kept so XuMetadataApi can read
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Security.Principal;
using Microsoft.ReportingServices.DataProcessing;
using Wellano.Net;

namespace XUDataExtension {
	public class HttpStatusCodeNotOk : Exception {
		/// <summary>
		/// The message shows the status both as a number and as a name, e.g. 404 ('NotFound').
		/// </summary>
		public HttpStatusCodeNotOk( string uri, HttpStatusCode code, string message )
			: base( string.Format( "Received HTTP Status Code {0} ('{1}'). Requested URL: {2}. {3}", (int)code, code, uri, message ) )
		{
		}
	}

	public class RsConnection : IDbConnectionExtension, IHttpStreamReaderProvider {
		private readonly HttpClientHelper httpClient = new HttpClientHelper();
		private WindowsIdentity identity;

		public bool IntegratedSecurity { get; set; }
		public string LocalizedName => "Xtract Universal";

		public ConnectionSettings Settings {
			get;
			private set;
		}

		public string ConnectionString {
			get => Settings.ToString();
			set => Settings = new ConnectionSettings( value );
		}

		public int ConnectionTimeout
		{
			// Lives on the shared HTTP client, so it applies to every request this connection
			// sends, including those of every command it creates.
			get => (int)httpClient.Timeout.TotalSeconds;
			set => httpClient.Timeout = TimeSpan.FromSeconds( value );
		}

		public virtual Dictionary< string, string > LastRequestResponseHeaders { get; } = new Dictionary< string, string >();
		public string Impersonate { get; set; } = string.Empty;
		public string UserName { get; set; } = string.Empty;
		public string Password { get; set; } = string.Empty;

		public IDbCommand CreateCommand()
		{
			return new RsCommand( this );
		}

		/// <summary>
		/// Transport failures are rethrown as a plain Exception whose message carries the URL, the
		/// masked credentials and the stack trace. Any status other than 200 raises
		/// HttpStatusCodeNotOk. Otherwise the body is read synchronously into a reader that the
		/// caller disposes.
		/// </summary>
		public virtual StreamReader GetStreamReader( string uri )
		{
			HttpResponseMessage response;
			try {
				response = SendRequest( uri );
			} catch (Exception e)
			{
				var message = GetErrorMsgFromException(e, uri);

				throw new Exception(message);
			}
			if (response.StatusCode != HttpStatusCode.OK) throw new HttpStatusCodeNotOk( uri, response.StatusCode, "The following authentication properties have been used: " + UserDetails() );
			var stream = response.Content.ReadAsStreamAsync().ConfigureAwait( false ).GetAwaiter().GetResult();
			return new StreamReader( stream );
		}

		string GetErrorMsgFromException(Exception e, string uri)
		{
			return string.Join(Environment.NewLine,
					$"Error sending request: {e.Message} ({e.GetType()}). Requested URL: {uri}",
					"The following authentication properties have been used: " + UserDetails(),
					e.StackTrace);
		}

		HttpResponseMessage SendRequest( string uri )
		{
			// Cleared first so the dictionary reflects only this response; for a header with
			// several values, only the first is kept.
			LastRequestResponseHeaders.Clear();
			var response = httpClient.SendRequest( uri, CreateHttpAuthenticationHeader( uri ) );
			foreach (var responseHeader in response.Headers) LastRequestResponseHeaders.Add( responseHeader.Key, responseHeader.Value.First() );

			return response;
		}

		AuthenticationHeaderValue CreateHttpAuthenticationHeader( string uri )
		{
			// Integrated security takes precedence over a user name; with neither, no header is
			// sent.
			if (IntegratedSecurity) return HttpClientHelper.CreateKerberosAuthenticationHeader( identity, uri );
			if (UserName != string.Empty) return HttpClientHelper.CreateBasicAuthenticationHeader( UserName, Password );
			return null;
		}

		public void Open()
		{
			if (IntegratedSecurity) StoreCurrentWindowsIdentity();
			// The Url setting is concatenated directly, so it needs its trailing '/'. The reader
			// is disposed at once because only a successful response matters here.
			var reader = GetStreamReader( $"{Settings[ "Url" ]}CurrentVersion" );
			reader.Dispose();
		}

		void StoreCurrentWindowsIdentity()
		{
			// With true, GetCurrent returns null when the thread is not impersonating, which the
			// next check reports. Identification-level tokens are rejected because they cannot act
			// on the user's behalf.
			identity = WindowsIdentity.GetCurrent( Impersonate != string.Empty );
			if (identity == null) throw new AuthenticationException( "Received an empty Identity object. The following authentication properties have been used:\r\n" + UserDetails() );

			if (identity.ImpersonationLevel == TokenImpersonationLevel.Identification) throw new AuthenticationException( "Received an unsupported ImpersonationLevel. The following authentication properties have been used:\r\n" + $"{UserDetails()}, ImpersonationLevel: {identity.ImpersonationLevel}" );
		}

		string UserDetails()
		{
			// The password appears only as asterisks of the same length.
			return $"Impersonate: {Impersonate}, IntegratedSecurity: {IntegratedSecurity}, " + $"UserName: {UserName}, Password: {new string( '*', Password.Length )}";
		}

		public void Dispose()
		{
		}

		public void Close()
		{
		}

		public void SetConfiguration( string configuration )
		{
		}

		public IDbTransaction BeginTransaction()
		{
			throw new NotSupportedException();
		}
	}
}
