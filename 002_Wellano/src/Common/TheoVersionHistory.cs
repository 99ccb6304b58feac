/*
 * Holds this library's release record as hard-coded data: one property yields the current build as
 * four integers, and another yields every past release as a list of records. The class keeps no
 * fields or shared state. Both properties build new objects on each read, so callers can read them
 * in any order and as often as they like. Each release record combines three integers, a
 * one-letter code, a date, a category and a free-text description. The list runs from newest to
 * oldest, and its top entry carries the same first three numbers as the current build.
 */
using System;
using Wellano.Common.VersionHistory;

namespace Wellano.Common
{
	/// <summary>
	/// Static and internal, so it is used only from inside this assembly and never instantiated.
	/// Its two members are expression-bodied getters. Nothing is cached between reads, and no
	/// static constructor or initialisation order is involved.
	/// </summary>
	internal static class TheoVersionHistory
	{
		/// <summary>
		/// A new TheoBuild is built on every read, so changes a caller makes to the returned object
		/// cannot reach later readers. The first three arguments (2, 23, 18) equal the first three
		/// of the top VersionHistory entry. When a release is added, edit this line together with
		/// the new top entry so the two stay matched. The fourth argument appears nowhere in the
		/// history records and is left as it stands.
		/// </summary>
		public static TheoBuild CurrentVersion => new TheoBuild(2, 23, 18, 6);

		/// <summary>
		/// Each read allocates a fresh TheoRelease array and returns it typed as IEnumerable. A
		/// caller that casts it back to an array and overwrites elements changes only its own copy.
		/// Enumerating the same returned object twice yields the same entries, but reading the
		/// property twice costs two allocations. Entries are ordered by descending version triple,
		/// and dates never increase down the list. Some adjacent entries share a date, for example
		/// 2.15.7 and 2.15.6. Any code that wants the newest release can take the first element, so
		/// a new release belongs at the top. Each entry's one-letter code is one of "L", "M" or
		/// "H", and its category is one of "General", "WPF" or "Licensing". Keep new entries within
		/// these forms, because consumers that group or filter on them would otherwise meet an
		/// unfamiliar value.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<TheoRelease> VersionHistory => new TheoRelease[]
		{
			new TheoRelease(2, 23, 18, "L", new DateTime(2024, 2, 15), "WPF", "Added input dialog"),
			new TheoRelease(2, 23, 17, "L", new DateTime(2024, 1, 26), "Licensing", "Removed internal references of defunct products (XtractPPV, XtractQV, XtractRS) and destinations (AlteryxConnect, GoodData, MicroStrategy, ODataAtom, PowerBI, TableauConnector, Teradata, Vertica) from code base"),
			new TheoRelease(2, 23, 16, "L", new DateTime(2024, 1, 23), "General", "Allow for dynamic buffers in encoding classes. Add helper functions for ignoring exceptions."),
			new TheoRelease(2, 23, 15, "L", new DateTime(2023, 10, 19), "Licensing", "Removed Hadoop from license library"),
			new TheoRelease(2, 23, 14, "L", new DateTime(2023, 10, 4), "Licensing", "Removed optional business rule ServerNameShouldBeSet for XtractForAlteryx Designer ('Desktop') licenses. Since we can't enforce this limit it doesnt make sense to save it into the licenses. With this business rule gone, the automated license tool can now create new XfA Designer licenses without a server name (field is entirely optional now)."),
			new TheoRelease(2, 23, 13, "L", new DateTime(2023, 9, 28), "WPF", "Added a hotkey window"),
			new TheoRelease(2, 23, 12, "L", new DateTime(2023, 9, 12), "General", "Added JsonReader.ReadObjectDynamicObject() and JsonReader.ReadDynamicArray()"),
			new TheoRelease(2, 23, 11, "L", new DateTime(2023, 8, 14), "Licensing", "Marked LicenseLoader as obsolete; introduced new LicenseValidator class instead which can perform license validation checks; added method CheckProductAndKind to ProductLicense; added unit tests"),
			new TheoRelease(2, 23, 10, "L", new DateTime(2023, 8, 11), "Licensing", "Updated & improved texts for various licensing error messages; fixed possible bugs"),
			new TheoRelease(2, 23, 9, "L", new DateTime(2023, 8, 11), "WPF", "Added NumericTextBox"),
			new TheoRelease(2, 23, 8, "L", new DateTime(2023, 8, 9), "General", "Fixed byte buffer manager empty string writing"),
			new TheoRelease(2, 23, 7, "L", new DateTime(2023, 8, 2), "General", "DateTime to/from string conversion helpers. Function for opening a file with timeout."),
			new TheoRelease(2, 23, 6, "L", new DateTime(2023, 6, 6), "General", "Added some ergonomics for arrays and DateTime formats. Added JSON serialization for various classes."),
			new TheoRelease(2, 23, 5, "L", new DateTime(2023, 6, 1), "Licensing", "Moved some licensing code to a separate project. Marked outdated licensing enum members as obsolete."),
			new TheoRelease(2, 23, 4, "L", new DateTime(2023, 6, 1), "General", "Add win32 job API "),
			new TheoRelease(2, 23, 3, "L", new DateTime(2023, 5, 11), "WPF", "New FolderBrowserDialog: Increased search depth, changed icons to windows stock icons, hide system entries and hidden folders, added manual path input field and improved perfomance."),
			new TheoRelease(2, 23, 1, "L", new DateTime(2023, 4, 26), "General", "Added Update-Reminder feature"),
			new TheoRelease(2, 23, 0, "L", new DateTime(2023, 3, 29), "Licensing", "Internal changes due to changed licensing model for TableCdc component."),
			new TheoRelease(2, 22, 1, "L", new DateTime(2023, 3, 23), "General", "VC++ 2013 setup was replaced by directly used DLLs (msvcp120.dll and msvcr120.dll)"),
			new TheoRelease(2, 22, 0, "L", new DateTime(2023, 3, 15), "General", "Added ByteSerialization and ByteBufferManager classes"),
			new TheoRelease(2, 21, 15, "L", new DateTime(2023, 3, 7), "General", "Increased the number of iterations for PBKDF2. Implemented constant time byte array comparison. Added test cases for constant time array comparison."),
			new TheoRelease(2, 21, 14, "L", new DateTime(2023, 2, 15), "General", "Logging cleanup & refactoring"),
			new TheoRelease(2, 21, 13, "L", new DateTime(2023, 1, 31), "General", "Method for JSON serialization of empty array"),
			new TheoRelease(2, 21, 12, "L", new DateTime(2023, 1, 30), "General", "Updated librfc32 64-bit to 753 PL700"),
			new TheoRelease(2, 21, 11, "M", new DateTime(2023, 1, 30), "General", "Updated NW RFC SDK to 750 PL11"),
			new TheoRelease(2, 21, 10, "L", new DateTime(2023, 1, 15), "General", "Support for writing ULEB128 encoding of 64-bit unsigned integer to byte array"),
			new TheoRelease(2, 21, 9, "L", new DateTime(2023, 1, 15), "Licensing", "Added Table CDC as new LicenseComponent"),
			new TheoRelease(2, 21, 8, "L", new DateTime(2023, 1, 6), "General", "Made ReadJsonProperty() and WriteJsonFields() public"),
			new TheoRelease(2, 21, 7, "L", new DateTime(2022, 12, 14), "General", "Introduced a new type for ergonomic handling of the logger. Extended JSON writer to write ulong types. Introduced a new interface for the LicenseLoader."),
			new TheoRelease(2, 21, 6, "L", new DateTime(2022, 12, 13), "WPF", "Fix for XtractDataGridRowHeader style"),
			new TheoRelease(2, 21, 5, "L", new DateTime(2022, 12, 1), "General", "Added a 64bits version for the Fnv1a hash generator"),
			new TheoRelease(2, 21, 4, "L", new DateTime(2022, 11, 14), "General", "Moved SlimXml + Language Key to ERPConnect"),
			new TheoRelease(2, 21, 3, "L", new DateTime(2022, 11, 5), "General", "Moved Abap* classes to ERPConnect"),
			new TheoRelease(2, 21, 2, "L", new DateTime(2022, 11, 5), "General", "Added more date/time ABAP types"),
			new TheoRelease(2, 21, 1, "L", new DateTime(2022, 10, 19), "General", "Introduced ILog interface to reduce coupling with specific log implementations."),
			new TheoRelease(2, 20, 6, "M", new DateTime(2022, 10, 13), "General", "Packed numbers that exceed the precision of System.Decimal throw an exception instead of being rounded"),
			new TheoRelease(2, 20, 5, "L", new DateTime(2022, 9, 7), "General", "Updated gacutil"),
			new TheoRelease(2, 20, 4, "L", new DateTime(2022, 7, 20), "General", "Support for writing Date/Time JSON array elements"),
			new TheoRelease(2, 20, 3, "L", new DateTime(2022, 7, 19), "General", "Updated NWRFC SDK to 7.50 Patch-Level 10"),
			new TheoRelease(2, 20, 2, "L", new DateTime(2022, 7, 8), "General", "Non-blocking (async) versions of the IO helper functions were added"),
			new TheoRelease(2, 20, 1, "L", new DateTime(2022, 7, 1), "WPF", "Added extractions limit on about window"),
			new TheoRelease(2, 20, 0, "M", new DateTime(2022, 6, 24), "General", "JSON serialization for date/time"),
			new TheoRelease(2, 19, 2, "L", new DateTime(2022, 6, 23), "Licensing", "Fixed Bug around License Business Rules for YunIO licenses."),
			new TheoRelease(2, 19, 1, "L", new DateTime(2022, 6, 14), "Licensing", "Added new field Extractions to ProductLicense and updated Tests and LicenseBuilders accordingly. Moved shared code from License creation applications to Common."),
			new TheoRelease(2, 19, 0, "L", new DateTime(2022, 6, 8), "Licensing", "Removed support for legacy DLL licenses"),
			new TheoRelease(2, 18, 0, "L", new DateTime(2022, 6, 3), "Licensing", "Added new field Extractions to ProductLicense. Fixed property Sources not to be nullable anymore. Moved common code from Licensing Tools to Wellano.Licensing"),
			new TheoRelease(2, 17, 15, "L", new DateTime(2022, 5, 31), "WPF", "The progress dialog now always runs the work load on a background thread."),
			new TheoRelease(2, 17, 14, "L", new DateTime(2022, 5, 18), "General", "Fixed a bug where the CsvLineReader would return lines multiple times if the buffer is small enough."),
			new TheoRelease(2, 17, 13, "L", new DateTime(2022, 5, 11), "Licensing", "Added integration tests for real-world ProductLicenses"),
			new TheoRelease(2, 17, 12, "L", new DateTime(2022, 5, 6), "Licensing", "Added overload to ProductLicense.Sign which allows to specify a CreationDate. "),
			new TheoRelease(2, 17, 11, "L", new DateTime(2022, 3, 28), "WPF", "About window was refactored"),
			new TheoRelease(2, 17, 10, "L", new DateTime(2022, 3, 23), "General", "Added a LoggerTrace which logs to the Debug Console. That allows to debug GUI applications because they don't have a console to write to."),
			new TheoRelease(2, 17, 9, "L", new DateTime(2022, 3, 14), "General", "Refactoring for the certificate pinning and TLS error handling interfaces"),
			new TheoRelease(2, 17, 8, "L", new DateTime(2022, 2, 25), "WPF", "Fix for about window to display server or cluster info correcly according to the license"),
			new TheoRelease(2, 17, 7, "L", new DateTime(2022, 2, 9), "WPF", "Added SnapsToDevicePixels=true to Style"),
			new TheoRelease(2, 17, 6, "M", new DateTime(2022, 2, 2), "WPF", "Fix for ProgressDialog error handling"),
			new TheoRelease(2, 17, 5, "L", new DateTime(2022, 2, 2), "WPF", "Added ControlNotInitializedException, marked TaskRunner as obsolete"),
			new TheoRelease(2, 17, 4, "L", new DateTime(2022, 1, 13), "WPF", "Added text box icon."),
			new TheoRelease(2, 17, 3, "L", new DateTime(2022, 1, 6), "General", "Improvements for certificate enrollment"),
			new TheoRelease(2, 17, 2, "L", new DateTime(2021, 12, 21), "Licensing", "Improvements from Code Review for License Creation logic."),
			new TheoRelease(2, 17, 1, "L", new DateTime(2021, 12, 16), "WPF", "Introducing style for readonly textboxes"),
			new TheoRelease(2, 17, 0, "L", new DateTime(2021, 12, 13), "General", "Added Wellano.CertificateEnrollment"),
			new TheoRelease(2, 16, 9, "L", new DateTime(2021, 12, 2), "General", "Support to have an instance of ProcessAsync "),
			new TheoRelease(2, 16, 8, "L", new DateTime(2021, 11, 22), "Licensing", "Added method to ILicenseBusinessRule that indicates whether the Rule applies to a certain Property of  a ProductLicense. This is helpful in a UI to highlight the input fields where a user has made bad inputs."),
			new TheoRelease(2, 16, 7, "L", new DateTime(2021, 11, 12), "Licensing", "Added static methods to ProductLicense which indicate whether a License CanHaveComponents and CanHaveDestinations based on LicenseProduct and LicenseKind. This is helpful for the new LicenseTools. Also added a class LicenseFileWriter which encapsulates some directory and filename logic which is shared beteen LicenseTool and AutomatedLicenseCreation."),
			new TheoRelease(2, 16, 6, "L", new DateTime(2021, 11, 4), "General", "16-Bit character code points are now correctly displayed in JSON strings"),
			new TheoRelease(2, 16, 5, "L", new DateTime(2021, 10, 26), "WPF", "Added folder browser."),
			new TheoRelease(2, 16, 4, "L", new DateTime(2021, 10, 5), "Licensing", "Added LicenseSerialNumber and tests to Wellano.Licensing. Contains all business rules to create a LicenseSerialNumber as it is used in CRM. For automation of the License File creation, this code should be centrally available."),
			new TheoRelease(2, 16, 3, "L", new DateTime(2021, 10, 4), "Licensing", "Added PersistedCounter to library to centralize all relevant code around License Creation into Wellano.Licensing."),
			new TheoRelease(2, 16, 2, "L", new DateTime(2021, 10, 1), "General", "Delimiter for rows can now be set in CsvReader "),
			new TheoRelease(2, 16, 1, "L", new DateTime(2021, 9, 30), "General", "Add constructor to initialize NamedList from IEnumerable"),
			new TheoRelease(2, 16, 0, "L", new DateTime(2021, 9, 28), "General", "Added WaitRegistration class "),
			new TheoRelease(2, 15, 7, "L", new DateTime(2021, 9, 28), "General", "ProcessAsync flags set to create no console window"),
			new TheoRelease(2, 15, 6, "L", new DateTime(2021, 9, 28), "General", "ProcessAsync added support for arguments"),
			new TheoRelease(2, 15, 5, "L", new DateTime(2021, 9, 22), "General", "Fix for starving the threadpool while waiting for spawned thread"),
			new TheoRelease(2, 15, 4, "L", new DateTime(2021, 9, 20), "WPF", "Added removeable drive icon."),
			new TheoRelease(2, 15, 3, "L", new DateTime(2021, 9, 20), "WPF", "Added drive icon, network drive icon, folder icon, red folder icon and open folder icon."),
			new TheoRelease(2, 15, 2, "L", new DateTime(2021, 8, 12), "Licensing", "Backward-compatibility for default destinations (new licenses on old XU versions)"),
			new TheoRelease(2, 15, 1, "L", new DateTime(2021, 8, 12), "General", "Client handles of StdIn, StdOut and StdErr in the Process-Wrapper are now closed correctly on the server side after sending them to the client."),
			new TheoRelease(2, 15, 0, "M", new DateTime(2021, 7, 8), "General", "Start processes using P/Invoke instead of System.Diagnostics.Process"),
			new TheoRelease(2, 14, 16, "L", new DateTime(2021, 7, 1), "WPF", "Introduction of ShowConfirmation4All message box"),
			new TheoRelease(2, 14, 15, "L", new DateTime(2021, 6, 10), "General", "Byte token support for line reader Performance optimization for line reader"),
			new TheoRelease(2, 14, 14, "M", new DateTime(2021, 5, 20), "WPF", "Fix for displaying messages when no possible window owner is found for the message dialog"),
			new TheoRelease(2, 14, 13, "L", new DateTime(2021, 5, 6), "General", "Message box for showing certificates Webrequest wrapper for better tls error messages certificate pinning and tls error handling infrastructure"),
			new TheoRelease(2, 14, 12, "L", new DateTime(2021, 5, 3), "WPF", "Added WarningConfirmation dialog to TheoMessageHelper"),
			new TheoRelease(2, 14, 11, "L", new DateTime(2021, 5, 3), "WPF", "Added colored icons for custom message boxes"),
			new TheoRelease(2, 14, 10, "L", new DateTime(2021, 4, 16), "WPF", "Fixed a bug which would cause the whole About Window to stretch together with the destinations list"),
			new TheoRelease(2, 14, 9, "L", new DateTime(2021, 3, 31), "Licensing", "Added sources limit."),
			new TheoRelease(2, 14, 8, "L", new DateTime(2021, 3, 23), "General", "Some additions for reading/writing JSON and file I/O"),
			new TheoRelease(2, 14, 7, "L", new DateTime(2021, 3, 2), "General", "CsvReader overhaul"),
			new TheoRelease(2, 14, 6, "L", new DateTime(2021, 2, 22), "WPF", "Introduced new messaging system"),
			new TheoRelease(2, 14, 5, "L", new DateTime(2021, 2, 10), "General", "Added custom Number struct and ReadNumber method to JsonReader"),
			new TheoRelease(2, 14, 4, "L", new DateTime(2021, 1, 28), "Licensing", "Added new License Destination for Sql Server Reporting Services"),
			new TheoRelease(2, 14, 3, "L", new DateTime(2021, 1, 22), "General", "7Bit encoding stream extensions for i32 and BigInteger"),
			new TheoRelease(2, 14, 2, "L", new DateTime(2021, 1, 20), "General", "Fixed a bug where the CSVReader would not correctly signal a new line, Fixed a bug where the CSVReader would ignore a line break after a quoted cell"),
			new TheoRelease(2, 14, 1, "L", new DateTime(2021, 1, 19), "General", "Fix for writing TimeSpan on JsonWriter class"),
			new TheoRelease(2, 14, 0, "L", new DateTime(2021, 1, 15), "General", "CsvReader class which implements reading CSV data as specified in RFC4180. (Beta)"),
			new TheoRelease(2, 13, 12, "M", new DateTime(2021, 1, 13), "General", "Fix for ambiguous timestamps during daylight saving time transition"),
			new TheoRelease(2, 13, 11, "L", new DateTime(2021, 1, 7), "General", "JsonReader ReadBooleans() and ReadDoubles() added for arrays"),
			new TheoRelease(2, 13, 10, "L", new DateTime(2020, 12, 3), "General", "Fix for CrLf handling in CharsToLines, including UnitTests; LineToCells for splitting CSV lines into the cells."),
			new TheoRelease(2, 13, 9, "L", new DateTime(2020, 11, 30), "WPF", "Added 'refresh' icon."),
			new TheoRelease(2, 13, 8, "L", new DateTime(2020, 11, 26), "General", "Fix for creating lines from chars in specific condition where some lines could have their content overwritten by others'"),
			new TheoRelease(2, 13, 7, "L", new DateTime(2020, 11, 9), "Licensing", "Added sources limit to license"),
			new TheoRelease(2, 13, 6, "L", new DateTime(2020, 11, 6), "General", "Updated NW RFC libraries to 750 patch level 7"),
			new TheoRelease(2, 13, 5, "L", new DateTime(2020, 11, 3), "WPF", "Added new icon."),
			new TheoRelease(2, 13, 4, "L", new DateTime(2020, 11, 2), "General", "IoHelper.OpenFileRetryWrite() now has FileMode parameter instead of bool"),
			new TheoRelease(2, 13, 3, "L", new DateTime(2020, 10, 26), "General", "Added JSON support for ushort"),
			new TheoRelease(2, 13, 2, "L", new DateTime(2020, 9, 24), "WPF", "Fix for a bug where the new progress dialog would pop up as the top most window instead of a modal dialog."),
			new TheoRelease(2, 13, 1, "L", new DateTime(2020, 9, 24), "WPF", "Added new ProgressDialog class for running tasks with a progress dialog."),
			new TheoRelease(2, 13, 0, "M", new DateTime(2020, 9, 14), "Licensing", "Added Google Cloud Storage to Licensing Enum"),
			new TheoRelease(2, 12, 0, "L", new DateTime(2020, 9, 11), "WPF", "Generic about window created"),
			new TheoRelease(2, 11, 0, "L", new DateTime(2020, 8, 26), "General", "Added generic read buffer"),
			new TheoRelease(2, 10, 0, "L", new DateTime(2020, 8, 13), "General", "Added helper for processes"),
			new TheoRelease(2, 9, 2, "L", new DateTime(2020, 8, 13), "General", "IoHelper.DeleteFileRetry no longer retries on DirectoryNotFoundExceptions"),
			new TheoRelease(2, 9, 1, "M", new DateTime(2020, 7, 29), "General", "Updated NW RFC libraries to 750 patch level 6"),
			new TheoRelease(2, 9, 0, "M", new DateTime(2020, 7, 23), "General", "Added basic support for bulky async data processing"),
			new TheoRelease(2, 8, 0, "M", new DateTime(2020, 7, 15), "General", "Added TimeStamp data type (utclong)"),
			new TheoRelease(2, 7, 6, "L", new DateTime(2020, 7, 3), "WPF", "Fix for cut off version numbers in the version history window."),
			new TheoRelease(2, 7, 5, "L", new DateTime(2020, 5, 20), "Licensing", "License forward compatibility improvement for supported components and destinations."),
			new TheoRelease(2, 7, 4, "M", new DateTime(2020, 5, 4), "General", "Added ReadDecimal, ReadDouble, ReadInt64 to JsonReader. Fixed double in JsonWriter"),
			new TheoRelease(2, 7, 3, "M", new DateTime(2020, 4, 28), "Licensing", "Added Parquet destination to XU default destinations"),
			new TheoRelease(2, 7, 2, "M", new DateTime(2020, 4, 27), "Licensing", "Added Parquet destination"),
			new TheoRelease(2, 7, 1, "L", new DateTime(2020, 3, 23), "Licensing", "Fixed forward compatibility of licensed components."),
			new TheoRelease(2, 7, 0, "M", new DateTime(2020, 2, 26), "Licensing", "All XU licenses implicitly contain the default destinations now"),
			new TheoRelease(2, 6, 0, "M", new DateTime(2020, 2, 26), "Licensing", "Added JSON destination to XU default licenses"),
			new TheoRelease(2, 5, 0, "M", new DateTime(2020, 2, 20), "General", "Added retry logic for accessing files in use"),
			new TheoRelease(2, 4, 1, "L", new DateTime(2020, 2, 6), "General", "Extended JSON Writer"),
			new TheoRelease(2, 4, 0, "M", new DateTime(2020, 2, 4), "WPF", "Updated to .NET Framework 4.7.2"),
			new TheoRelease(2, 3, 1, "H", new DateTime(2020, 1, 16), "General", "RemoveControlCharacters() accidentally removed everything except ASCII since version 2.2.1"),
			new TheoRelease(2, 3, 0, "M", new DateTime(2019, 12, 18), "General", "Moved log splitting to LoggerMulti to properly support XU config / web server logs"),
			new TheoRelease(2, 2, 4, "L", new DateTime(2019, 11, 26), "General", "New DeleteFile method in IOHelper"),
			new TheoRelease(2, 2, 3, "M", new DateTime(2019, 11, 15), "General", "Updated gacutil to 4.7.2558.0"),
			new TheoRelease(2, 2, 2, "M", new DateTime(2019, 11, 15), "General", "Updated Installer for XIS/XRS"),
			new TheoRelease(2, 2, 1, "L", new DateTime(2019, 11, 15), "General", "RemoveControlCharacters now also removes chars from the C1 range"),
			new TheoRelease(2, 2, 0, "M", new DateTime(2019, 11, 13), "General", "Logger throws InvalidOperationException if used without calling Start()"),
			new TheoRelease(2, 1, 0, "L", new DateTime(2019, 11, 13), "General", "Logging now supports 24h and more in one log (but still restricted to < 100h)"),
			new TheoRelease(2, 0, 0, "M", new DateTime(2019, 9, 23), "General", "Updated to .NET Standard 2.0")
		};
	}
}
