/*
 * Retries file-system calls that fail while another handle holds the file: deleting files and
 * directories, and opening files to read, write, append or read-write. Each comes as a blocking
 * version that sleeps between tries or an async version that delays between tries. GetHResult
 * reads an IOException's HResult, and IsErrorCode compares its low 16 bits with an IoError value
 * to decide whether the failure is retried. The openers that may create a file first create its
 * parent directory through EnsureDirectoryExistence or CreateDirectory.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Wellano.Common
{
	public static class IoHelper
	{
		/// <summary>
		/// Each value is matched only against the low 16 bits of an exception's HResult, through
		/// IsErrorCode.
		/// </summary>
		public enum IoError : ushort
		{
			SharingViolation = 32,
			FileExists = 80
		}

		private const int MaxTries = 10;
		/// <summary>
		/// Together with MaxTries this bounds the delete and open retries to ten attempts with 50
		/// ms pauses, about half a second in all.
		/// </summary>
		private const int SleepTimeout = 50;

		/// <exception cref="IOException"/>
		public static void DeleteFileRetry(string fileName)
		{
			// The IOException of the last of MaxTries attempts is thrown, so a file still locked
			// after about 500 ms is reported to the caller.
			for (int i = 0; i < MaxTries; i++)
			{
				try
				{
					File.Delete(fileName);
					break;
				}
				catch (DirectoryNotFoundException)
				{
					// DirectoryNotFoundException derives from IOException, so it is caught here
					// first to escape at once instead of being retried.
					throw;
				}
				catch (IOException) when (i + 1 < MaxTries)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}

				// Reached only after a caught failure, since success breaks out. An
				// UnauthorizedAccessException is swallowed on every attempt, the last included, so
				// ten of them end the loop without an exception.
				Thread.Sleep(SleepTimeout);
			}
		}

		/// <summary>
		/// Polls until the file opens for reading, the timeout passes or cancellation is requested,
		/// pausing 100 ms after each sharing violation. Any other IOException propagates at once.
		/// If the deadline passes first the result is still null, so a zero or negative timeout
		/// returns null without trying. The deadline is measured with the local clock DateTime.Now.
		/// </summary>
		public static async Task<FileStream> OpenReadRetryAsync(string path, TimeSpan timeout, CancellationToken cancellationToken)
		{
			FileStream result = null;
			DateTime endDt = DateTime.Now + timeout;
			while (DateTime.Now < endDt && !cancellationToken.IsCancellationRequested)
			{
				int endOrPause;
				try
				{
					result = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
					endOrPause = 0;
				}
				catch (IOException exc) when (GetHResult(exc).IsErrorCode((ushort) IoError.SharingViolation))
				{
					// Only a sharing violation lands here: 1 means pause and retry, 0 means the
					// stream opened.
					endOrPause = 1;
				}

				if (endOrPause is 1)
					await Task.Delay(100, cancellationToken);
				else
				{
					return result;
				}
			}

			// Cancellation during the pause already throws from Task.Delay; this covers a request
			// seen by the loop condition.
			if (cancellationToken.IsCancellationRequested)
				throw new OperationCanceledException();

			return result;
		}

		/// <exception cref="IOException"/>
		public static async Task DeleteDirectoryRetryAsync(string dirName, bool recursive, CancellationToken cancellationToken)
		{
			// As with DeleteFileRetry, the IOException of the last try escapes, as do a missing
			// directory and cancellation.
			for (int i = 0; i < MaxTries; i++)
			{
				try
				{
					Directory.Delete(dirName, recursive);
					break;
				}
				catch (IOException exc) when (!(exc is DirectoryNotFoundException) && i + 1 < MaxTries)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}

				// Reached only after a caught failure; ten UnauthorizedAccessExceptions in a row
				// end the loop without throwing.
				await Task.Delay(SleepTimeout, cancellationToken);
			}
		}

		/// <summary>
		/// The parent directory is created before the first attempt, and only for the modes that
		/// can create the file.
		/// </summary>
		public static Task<FileStream> OpenFileRetryWriteAsync(string path, FileMode fileMode, FileShare fileShare, CancellationToken cancellationToken)
		{
			EnsureDirectoryExistence(path: path, fileMode: fileMode);
			return OpenFileRetryAsync(
				open:
				() => File.Open(
					path: path,
					mode: fileMode,
					access: FileAccess.Write,
					share: fileShare
				),
				cancellationToken: cancellationToken
			);
		}

		/// <summary>
		/// Starting i at 1 makes MaxTries - 1 guarded attempts, and the final unguarded call is the
		/// tenth, so whatever that last attempt throws reaches the caller. Exceptions other than a
		/// sharing violation escape on the first attempt.
		/// </summary>
		private static async Task<FileStream> OpenFileRetryAsync(Func<FileStream> open, CancellationToken cancellationToken)
		{
			for (int i = 1; i < MaxTries; i++)
			{
				try
				{
					return open();
				}
				catch (IOException exc) when (GetHResult(exc).IsErrorCode((ushort) IoError.SharingViolation))
				{
				}

				await Task.Delay(SleepTimeout, cancellationToken);
			}

			return open();
		}

		public static Task<FileStream> OpenFileRetryReadAsync(string path, FileShare fileShare, CancellationToken cancellationToken)
		{
			return OpenFileRetryAsync(
				open:
				() => File.Open(
					path,
					FileMode.Open,
					FileAccess.Read,
					fileShare
				),
				cancellationToken: cancellationToken
			);
		}

		/// <summary>
		/// The cast keeps the low 16 bits: an HResult of 0x80070020 becomes 0x0020, which is 32 and
		/// matches SharingViolation.
		/// </summary>
		public static bool IsErrorCode(this int hResult, ushort error)
		{
			return error == (ushort) hResult;
		}

		/// <summary>
		/// Serializes the exception into a SerializationInfo with a default StreamingContext and
		/// reads back its "HResult" entry.
		/// </summary>
		public static int GetHResult(IOException ioException)
		{
			if (ioException == null)
				throw new ArgumentNullException(nameof(ioException));

			SerializationInfo info = new SerializationInfo(typeof(IOException), new FormatterConverter());
			ioException.GetObjectData(info, default);
			return info.GetInt32("HResult");
		}

		/// <summary>
		/// Blocking twin of OpenFileRetryAsync with the same ten attempts, sleeping the thread
		/// between them.
		/// </summary>
		private static FileStream OpenFileRetry(Func<FileStream> open)
		{
			for (int i = 1; i < MaxTries; i++)
			{
				try
				{
					return open();
				}
				catch (IOException exc) when (GetHResult(exc).IsErrorCode((ushort) IoError.SharingViolation))
				{
				}

				Thread.Sleep(SleepTimeout);
			}

			return open();
		}

		public static FileStream OpenFileRetryRead(string path, FileShare fileShare)
		{
			return OpenFileRetry(() => File.Open(path, FileMode.Open, FileAccess.Read, fileShare));
		}

		/// <summary>
		/// FileShare.None makes this open fail with a sharing violation while another handle is
		/// open, and the retries absorb that for up to ten attempts.
		/// </summary>
		public static FileStream OpenOrCreateFileRetryReadWrite(string path)
		{
			CreateDirectory(path);
			return OpenFileRetry(() => File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None));
		}

		/// <summary>
		/// A path with no directory part, such as a bare file name, yields an empty directory name
		/// and an ArgumentException. An existing directory is left as it is.
		/// </summary>
		private static void CreateDirectory(string path)
		{
			string directory = Path.GetDirectoryName(path);
			switch (string.IsNullOrEmpty(directory))
			{
				case false:
					Directory.CreateDirectory(directory!);
					return;
				case true:
					throw new ArgumentException($"Could not determine directory name of path '{path}'", nameof(path));
			}
		}

		public static FileStream OpenFileRetryAppend(string path, FileShare fileShare)
		{
			CreateDirectory(path);
			return OpenFileRetry(() => File.Open(path, FileMode.Append, FileAccess.Write, fileShare));
		}

		public static FileStream OpenFileRetryWrite(string path, FileMode fileMode, FileShare fileShare)
		{
			EnsureDirectoryExistence(path, fileMode);
			try
			{
				// OpenFileRetry does not retry a FileExists error, so with FileMode.CreateNew an
				// existing file fails on the first attempt and is rethrown below as
				// FileExistsException.
				return OpenFileRetry(() => File.Open(path, fileMode, FileAccess.Write, fileShare));
			}
			catch (IOException exc) when (GetHResult(exc).IsErrorCode((ushort) IoError.FileExists))
			{
				throw new FileExistsException(path, GetHResult(exc));
			}
		}

		/// <summary>
		/// Open and Truncate need an existing file, so only the four modes that can create one get
		/// a directory.
		/// </summary>
		private static void EnsureDirectoryExistence(string path, FileMode fileMode)
		{
			switch (fileMode)
			{
				case FileMode.CreateNew:
				case FileMode.Create:
				case FileMode.OpenOrCreate:
				case FileMode.Append:
					CreateDirectory(path);
					break;
			}
		}
	}
}
