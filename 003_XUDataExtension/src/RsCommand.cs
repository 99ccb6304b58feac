/*
 * Implements the report server's command contract over an RsConnection. The text assigned to
 * CommandText is parsed into a CommandText object and copied into a XuMetadataApi bound to the
 * connection's Url setting. ExecuteReader hands the bound parameters to that API before creating a
 * reader.
 */
using Microsoft.ReportingServices.DataProcessing;
namespace XUDataExtension {
	public class RsCommand : IDbCommand {
		readonly RsConnection connection;
		public readonly XuMetadataApi MetadataApi;

		public RsCommand( RsConnection connection )
		{
			this.connection = connection;
			// Reads connection.Settings, so the connection string must be set before the command
			// is created.
			MetadataApi = new XuMetadataApi( this.connection, this.connection.Settings.Url );
			CommandText = "";
		}

		public string CommandText {
			get => Text.ToString();
			set {
				Text = new CommandText( value );
				MetadataApi.CommandText = Text;
			}
		}

		public int CommandTimeout
		{
			get => connection.ConnectionTimeout;
			set => connection.ConnectionTimeout = value;
		}



		public CommandType CommandType {
			get;
			set;
		}

		public CommandText Text {
			get;
			set;
		} = new CommandText();

		public IDataParameterCollection Parameters {
			get;
			set;
		} = new RsDataParametersCollection();

		public IDbTransaction Transaction {
			get;
			set;
		}

		public IDataReader ExecuteReader( CommandBehavior behavior )
		{
			MetadataApi.DynamicQueryParameters = Parameters as RsDataParametersCollection;
			return new RsDataReader( connection, MetadataApi, behavior );
		}

		public IDataParameter CreateParameter()
		{
			return new RsDataParameter();
		}

		public void Cancel()
		{
		}

		public void Dispose()
		{
		}
	}
}
