/*
 * Sends blocking GET requests through one HttpClient per instance, and builds Basic or Kerberos
 * Authorization headers to pass to them.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Wellano.Net.Spnego;
using Wellano.Common;
using Wellano.SyntacticSugar;

namespace XUDataExtension
{
	public class HttpClientHelper
	{
		private HttpClient Client { get; } = new HttpClient { Timeout = TimeSpan.FromSeconds(300) };

		public TimeSpan Timeout
		{
			get => Client.Timeout;
			set
			{
				try
				{
					// Zero means no limit. HttpClient rejects timeout changes after its first
					// request with InvalidOperationException, which is swallowed here, so a later
					// change is silently ignored.
					Client.Timeout = value.TotalSeconds == 0 ?
						System.Threading.Timeout.InfiniteTimeSpan :
						value;
				}
				catch (InvalidOperationException)
				{
				}
			}
		}

		public HttpResponseMessage SendRequest(string uri, AuthenticationHeaderValue authHeader = null)
		{
			if (uri.IsNullOrEmpty())
			{
				throw new ArgumentNullOrEmptyException(nameof(uri));
			}

			var message = new HttpRequestMessage(HttpMethod.Get, uri);
			message.Headers.Authorization = authHeader;

			// Blocks until the headers arrive while the body is still unread. The caller owns the
			// response and must dispose it, and non-success status codes come back without
			// throwing.
			return Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false).GetAwaiter().GetResult();
		}

		public static AuthenticationHeaderValue CreateBasicAuthenticationHeader(string username, string password)
		{
			if (username.IsNullOrEmpty())
			{
				throw new ArgumentNullOrEmptyException(nameof(username));
			}

			if (password.IsNullOrEmpty())
			{
				throw new ArgumentNullOrEmptyException(nameof(password));
			}

			// Encodes 'username:password' as UTF-8, then as Base64; for example 'a' and 'b' give
			// 'YTpi'.
			var binaryInput = Encoding.UTF8.GetBytes(username + ":" + password);
			var encoded = Convert.ToBase64String(binaryInput);
			return new AuthenticationHeaderValue("Basic", encoded);
		}

		public static AuthenticationHeaderValue CreateKerberosAuthenticationHeader(WindowsIdentity identity, string uri)
		{
			if (identity == null)
			{
				throw new ArgumentNullOrEmptyException(nameof(identity));
			}

			if (uri.IsNullOrEmpty())
			{
				throw new ArgumentNullOrEmptyException(nameof(uri));
			}

			using (identity.Impersonate())
			{
				var identifier = "HTTP/" + new Uri(uri).DnsSafeHost;
				using (var authenticator = new NegotiateAuthenticator())
				{
					var token = authenticator.AuthenticateAsClient(identifier);
					var base64token = Convert.ToBase64String(token);
					return new AuthenticationHeaderValue("Negotiate", base64token);
				}
			}
		}
	}
}
