// Stand-in for the report server's interfaces assembly, which is not on this machine and no registry serves:
// only the data-processing types and members that the data extension (003_XUDataExtension) uses.
using System;
using System.Collections;

namespace Microsoft.ReportingServices.DataProcessing
{
	public enum CommandBehavior
	{
		SingleResult,
		SchemaOnly,
	}

	/// <summary>
	/// CommandType has no members in this stub, unlike the real Reporting Services interfaces
	/// assembly, where it defines Text, StoredProcedure and TableDirect.
	/// </summary>
	public enum CommandType
	{
	}

	public interface IDbConnection : IDisposable
	{
		string ConnectionString { get; set; }
		int ConnectionTimeout { get; }
		void Open();
		void Close();
		IDbCommand CreateCommand();
		IDbTransaction BeginTransaction();
	}

	public interface IDbConnectionExtension : IDbConnection, Interfaces.IExtension
	{
		bool IntegratedSecurity { get; set; }
		string Impersonate { set; }
		string UserName { set; }
		string Password { set; }
	}

	public interface IDbTransaction
	{
	}

	public interface IDbCommand : IDisposable
	{
		string CommandText { get; set; }
		int CommandTimeout { get; set; }
		CommandType CommandType { get; set; }
		IDataParameterCollection Parameters { get; }
		IDbTransaction Transaction { get; set; }
		IDataReader ExecuteReader(CommandBehavior behavior);
		IDataParameter CreateParameter();
		void Cancel();
	}

	public interface IDataParameter
	{
		string ParameterName { get; set; }
		object Value { get; set; }
	}

	public interface IDataParameterCollection : IEnumerable
	{
		int Add(IDataParameter parameter);
	}

	public interface IDataReader : IDisposable
	{
		int FieldCount { get; }
		string GetName(int fieldIndex);
		int GetOrdinal(string fieldName);
		Type GetFieldType(int fieldIndex);
		object GetValue(int fieldIndex);
		bool Read();
	}
}
