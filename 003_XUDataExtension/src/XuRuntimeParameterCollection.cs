/*
 * Parses the server's parameter document, in which each top-level JSON member names a category and
 * holds an array of parameters. RsQueryDesigner looks up the extraction, source and custom
 * categories here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wellano.Json;

namespace XUDataExtension {
	/// <summary>A group of the current values of all parameters of an Extraction.</summary>
	public class XuRuntimeParameterCollection : JsonSerializableObject {
		readonly Dictionary< string, List< XuRuntimeParameter > > parameters = new Dictionary< string, List< XuRuntimeParameter > >();

		public IReadOnlyDictionary< string, List< XuRuntimeParameter > > Parameters => parameters;

		public IEnumerable< XuRuntimeParameter > AllParameters => parameters.Keys.SelectMany( category => parameters[ category ] );

		/// <summary>
		/// First throws InvalidOperationException when no parameter has that name.
		/// </summary>
		public XuRuntimeParameter FindParameter( string name )
		{
			return AllParameters.First( param => param.Name == name );
		}

		public override void ReadJsonProperty( JsonReader reader, string member )
		{
			// A repeated category member appends to the existing list instead of replacing it.
			if (!parameters.ContainsKey( member )) parameters.Add( member, new List< XuRuntimeParameter >() );

			parameters[ member ].AddRange( reader.ReadObjects< XuRuntimeParameter >() );
		}

		/// <exception cref="NotSupportedException">Writing this type is not supported.</exception>
		public override void WriteJsonFields( JsonWriter writer )
		{
			throw new NotSupportedException();
		}
	}
}
