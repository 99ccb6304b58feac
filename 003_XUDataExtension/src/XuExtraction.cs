/*
 * Read-only JSON models for one extraction as the server lists it: its name, type, source,
 * destination, latest run, and who created and last changed it. Each class fills its properties
 * from the JSON members it recognises and passes any other member to the base class. Nested
 * objects are parsed through their own ReadJsonProperty via ReadObject. XuExtraction refuses to be
 * written.
 */
using System;
using Wellano.Distillery.Common;
using Wellano.Json;

namespace XUDataExtension {
	public class XuExtraction : JsonSerializableObject {
		public string Name { get; private set; }

		public string Type { get; private set; }

		public string Source { get; private set; }

		public string Destination { get; private set; }

		public XuExtractionLatestRun LatestRun { get; private set; }

		public XuExtractionAccess LastChange { get; private set; }

		public XuExtractionAccess Created { get; private set; }

		/// <summary>
		/// The strings start empty, but LatestRun, LastChange and Created stay null unless the JSON
		/// contains those members.
		/// </summary>
		public XuExtraction()
		{
			Name = string.Empty;
			Type = string.Empty;
			Source = string.Empty;
			Destination = string.Empty;
		}

		public XuExtraction( string name, string type, string source, string destination, XuExtractionLatestRun latestRun, XuExtractionAccess lastChange, XuExtractionAccess created )
		{
			Name = name;
			Type = type;
			Source = source;
			Destination = destination;
			LatestRun = latestRun;
			LastChange = lastChange;
			Created = created;
		}

		public override void ReadJsonProperty( JsonReader reader, string member )
		{
			// Member names are matched case-sensitively against the camelCase keys, e.g.
			// "latestRun" but not "LatestRun".
			switch (member) {
				case "name":
					Name = reader.ReadString();
					break;
				case "type":
					Type = reader.ReadString();
					break;
				case "source":
					Source = reader.ReadString();
					break;
				case "destination":
					Destination = reader.ReadString();
					break;
				case "latestRun":
					LatestRun = reader.ReadObject< XuExtractionLatestRun >();
					break;
				case "lastChange":
					LastChange = reader.ReadObject< XuExtractionAccess >();
					break;
				case "created":
					Created = reader.ReadObject< XuExtractionAccess >();
					break;
				default:
					base.ReadJsonProperty( reader, member );
					break;
			}
		}

		public override void WriteJsonFields( JsonWriter writer )
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>Information about a particular run of an Extraction.</summary>
	public class XuExtractionLatestRun : JsonSerializableObject {
		/// <summary>
		/// Time it took to run the Extraction, or <code>null</code> if not known
		/// </summary>
		public TimeSpan? Duration { get; private set; }

		/// <summary>Number of rows processed during the run.</summary>
		public int RowsCount { get; private set; }

		/// <summary>Current state of the Extraction run.</summary>
		public RunState State { get; private set; }

		/// <summary>
		/// These values remain when the JSON omits a member, so a RowsCount of 0 can also mean the
		/// count was not reported.
		/// </summary>
		public XuExtractionLatestRun()
		{
			Duration = null;
			RowsCount = 0;
			State = default(RunState);
		}

		public override void ReadJsonProperty( JsonReader reader, string member )
		{
			switch (member) {
				case "duration":
					// Duration is nullable, so callers must handle a run without a known duration.
					Duration = reader.ReadDuration();
					break;
				case "rowsCount":
					RowsCount = reader.ReadInt32();
					break;
				case "state":
					State = reader.ReadEnum< RunState >();
					break;
				default:
					base.ReadJsonProperty( reader, member );
					break;
			}
		}
	}

	/// <summary>Information about a change to an Extraction.</summary>
	public class XuExtractionAccess : JsonSerializableObject {
		public string Machine {
			get; private set;
		}

		public string User {
			get; private set;
		}

		public DateTime? Timestamp {
			get; private set;
		}

		/// <summary>
		/// Machine and User stay empty strings and Timestamp stays null when the JSON omits them.
		/// </summary>
		public XuExtractionAccess()
		{
			Machine = string.Empty;
			User = string.Empty;
			Timestamp = null;
		}

		/// <summary>
		/// Recognised members are matched case-sensitively; any other member goes to the base
		/// class.
		/// </summary>
		public override void ReadJsonProperty( JsonReader reader, string member )
		{
			switch (member) {
				case "machine":
					Machine = reader.ReadString();
					break;
				case "timestamp":
					Timestamp = reader.ReadTimestamp();
					break;
				case "user":
					User = reader.ReadString();
					break;
				default:
					base.ReadJsonProperty( reader, member );
					break;
			}
		}
	}
}
