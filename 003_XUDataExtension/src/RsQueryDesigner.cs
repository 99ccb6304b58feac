/*
 * Backs the query designer UI: it loads the server's extraction list, lets the user pick one, and
 * fetches that extraction's runtime parameters grouped into the categories extraction, source and
 * custom. Both loads report through result structs instead of throwing, so the control can show
 * the error. Selection and parameter loading edit RsCommand.Text. The metadata API is synchronised
 * with that text only in UpdateRuntimeParameters, so parameters should be fetched after a
 * selection changes. Connection and Command must be an RsConnection and an RsCommand for the
 * casting properties to work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using Microsoft.ReportingServices.DataProcessing;
using Microsoft.ReportingServices.Interfaces;
using Wellano.Net;

namespace XUDataExtension {
	public class RsQueryDesigner : IQueryDesigner {
		readonly QueryDesignerControl queryDesigner;
		/// <summary>
		/// Holds the names from the last UpdateExtractions; SelectExtractionByName only accepts
		/// names found here.
		/// </summary>
		readonly List<XuExtraction> extractions = new List<XuExtraction>();

		/// <summary>
		/// Keyed by category name; a category the server did not return has no entry.
		/// </summary>
		readonly Dictionary< string, IEnumerable< QueryDesignerParameter > > parameters = new Dictionary< string, IEnumerable< QueryDesignerParameter > >();

		public RsQueryDesigner()
		{
			queryDesigner = new QueryDesignerControl( this );
			ToolBar = new QueryDesignerToolbar();
		}

		RsConnection RsConnection => Connection as RsConnection;

		RsCommand RsCommand => Command as RsCommand;

		XuMetadataApi Api => RsCommand.MetadataApi;

		IEnumerable< QueryDesignerParameter > ExtractionParameters => QueryDesignerParametersInCategory( "extraction" );

		IEnumerable< QueryDesignerParameter > SourceParameters => QueryDesignerParametersInCategory( "source" );

		IEnumerable< QueryDesignerParameter > CustomParameters => QueryDesignerParametersInCategory( "custom" );

		public string CurrentExtractionName => RsCommand.Text.ExtractionName;

		public IDbConnection Connection { get; set; }

		public IDbCommand Command { get; set; }

		public Control QueryDesigner => queryDesigner;

		public Control ToolBar { get; }

		public string LocalizedName => "Xtract Universal Query Designer";

		public event EnableEventHandler EnableAltDesignerChanged;

		public bool InitializeQueryDesigner()
		{
			queryDesigner.Dock = DockStyle.Fill;
			queryDesigner.UpdateExtractions();
			return true;
		}

		public UpdateExtractionsResult UpdateExtractions()
		{
			// Cleared before the fetch, so after a failure the cache is empty and no selection is
			// possible.
			extractions.Clear();
			UpdateExtractionsResult updateExtractionsResult;
			try {
				extractions.AddRange( Api.Extractions() );
				var serverExtraction = extractions.FirstOrDefault( ext => ext.Name == RsCommand.Text.ExtractionName );
				// When the saved extraction no longer exists on the server, the command text is
				// reset so its stale parameters are dropped.
				if (serverExtraction == null) {
					RsCommand.Text = new CommandText();
				}

				updateExtractionsResult = new UpdateExtractionsResult( extractions.Select( ext => ext.Name ).ToArray() );
			} catch (UriFormatException e) {
				updateExtractionsResult = new UpdateExtractionsResult( new Exception( $"There was an error updating the list of Extractions: {e.Message} ({e.GetType().Name})\r\nPlease make sure that the Connection String in your DataSource is formatted correctly and ends with '/'.\r\nYour Connection String is: {RsConnection.ConnectionString}.\r\nAttempted query: {Api.ExtractionsUrl}" ) );
			} catch (HttpRequestException e) {
				updateExtractionsResult = new UpdateExtractionsResult( new NestedQueryException( "Extractions", e, Api.ExtractionsUrl ) );
			} catch (Exception e) {
				updateExtractionsResult = new UpdateExtractionsResult( new QueryException( "Extractions", e, Api.ExtractionsUrl ) );
			}

			return updateExtractionsResult;
		}

		public void SelectExtractionByName( string name )
		{
			var extraction = extractions.FirstOrDefault( ext => ext.Name == name );
			if (extraction == null) {
				return;
			}

			// Re-selecting the current extraction keeps its parameter values; picking another one
			// starts from an empty parameter set.
			if (extraction.Name == CurrentExtractionName) {
				// Extraction was already the current one.
				return;
			}

			RsCommand.Text = new CommandText { ExtractionName = name };
		}

		public UpdateRuntimeParametersResult UpdateRuntimeParameters()
		{
			parameters.Clear();
			try {
				// Pushes the designer's command text into the API so that ParametersUrl names the
				// selected extraction.
				Api.CommandText = RsCommand.Text;
				var runtimeParams = Api.Parameters();
				CreateQueryDesignerParameters( "extraction", runtimeParams );
				CreateQueryDesignerParameters( "source", runtimeParams );
				CreateQueryDesignerParameters( "custom", runtimeParams );
				return new UpdateRuntimeParametersResult( ExtractionParameters, SourceParameters, CustomParameters, RsCommand.Text );
			} catch (Exception e) {
				return new UpdateRuntimeParametersResult( new QueryException( "Runtime Parameters", e, Api.ParametersUrl ) );
			}
		}

		void CreateQueryDesignerParameters( string category, XuRuntimeParameterCollection runtimeParams )
		{
			if (runtimeParams.Parameters.ContainsKey( category )) {
				// Select is lazy: MatchingQueryDesignerParameter, and with it the update of
				// RsCommand.Text, runs each time the sequence is enumerated, not here.
				parameters[ category ] = runtimeParams.Parameters[ category ].Select( MatchingQueryDesignerParameter );
			}
		}

		QueryDesignerParameter MatchingQueryDesignerParameter( XuRuntimeParameter parameter )
		{
			// Registers the parameter's name and type in the command text first, so the indexer on
			// the next line finds an entry, then pairs that stored value with the server's
			// metadata.
			RsCommand.Text.AddOrUpdateParameter( parameter.Name, parameter.Type );
			return new QueryDesignerParameter( RsCommand.Text.Parameters[ parameter.Name ], parameter );
		}

		IEnumerable< QueryDesignerParameter > QueryDesignerParametersInCategory( string category )
		{
			// A missing category yields an empty array rather than null.
			return parameters.ContainsKey( category ) ? parameters[ category ] : new QueryDesignerParameter[ 0 ];
		}

		public void SetConfiguration( string configuration )
		{
		}

		public IServiceProvider ServiceProvider { get; set; }

		public void OnActivateView()
		{
		}

		public void OnDeactivateView()
		{
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// On failure, ExtractionNames is an empty array and Error is set; on success, Error is
		/// null.
		/// </summary>
		public readonly struct UpdateExtractionsResult {
			public readonly bool WasSuccessful;
			public readonly Exception Error;
			public readonly string[] ExtractionNames;

			public UpdateExtractionsResult( Exception error )
			{
				Error = error;
				WasSuccessful = false;
				ExtractionNames = new string[ 0 ];
			}

			public UpdateExtractionsResult( string[] extractionNames )
			{
				ExtractionNames = extractionNames;
				Error = null;
				WasSuccessful = true;
			}
		}

		public readonly struct UpdateRuntimeParametersResult {
			readonly Dictionary< string, IEnumerable< QueryDesignerParameter > > parameters;
			readonly CommandText commandText;

			public readonly bool WasSuccessful;
			public readonly Exception Error;
			/// <summary>
			/// After a failure the dictionary is empty, so these three properties throw
			/// KeyNotFoundException and CommandText is null; check WasSuccessful first.
			/// </summary>
			public IEnumerable< QueryDesignerParameter > ExtractionParameters => parameters[ "extraction" ];

			public IEnumerable< QueryDesignerParameter > SourceParameters => parameters[ "source" ];

			public IEnumerable< QueryDesignerParameter > CustomParameters => parameters[ "custom" ];
			public CommandText CommandText => commandText;

			public UpdateRuntimeParametersResult( Exception error )
			{
				Error = error;
				WasSuccessful = false;
				parameters = new Dictionary< string, IEnumerable< QueryDesignerParameter > >();
				commandText = null;
			}

			public UpdateRuntimeParametersResult( IEnumerable< QueryDesignerParameter > extractionParameters, IEnumerable< QueryDesignerParameter > sourceParameters, IEnumerable< QueryDesignerParameter > customParameters, CommandText commandText )
			{
				Error = null;
				WasSuccessful = true;

				parameters = new Dictionary< string, IEnumerable< QueryDesignerParameter > > {
						{
								"extraction", extractionParameters
						}, {
								"source", sourceParameters
						}, {
								"custom", customParameters
						}
				};
				this.commandText = commandText;
			}
		}
	}
}
