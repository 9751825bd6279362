/*
 * Appends timestamped, level-tagged lines to one text file, opening and disposing a StreamWriter
 * for each message so no handle stays open between calls. There are two ways to build it. The
 * public constructor keeps an existing file and appends to it. CreateLogManagerAsync goes through
 * a private constructor that deletes any existing file, so each such instance starts with a fresh
 * "=== Log Start ===" header. Write failures are swallowed; when error logging is on they are
 * recorded in LogManagerErrorLog.txt beside the main log, and failures there are dropped silently.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PlayDesigner.Data_Structures
{
	public class LogManager
	{
		private string _logPath;
		private readonly string? _errorLogPath;
		private readonly bool _enableErrorLogging;
		/// <summary>
		/// Log, LogError and the public constructor serialize on _lock. LogAsync and
		/// CreateLogManagerAsync use _semaphore instead, since a lock can't be held across an
		/// await.
		/// </summary>
		private readonly object _lock = new();
		private readonly SemaphoreSlim _semaphore = new(1, 1);

		/// <summary>
		/// Defaults to true. Setting it false makes Log and LogAsync drop Debug-level messages
		/// before any file access.
		/// </summary>
		public bool IsDebugEnabled { get; set; } = true;

		private LogManager() { }

		public LogManager(string logPath, bool enableErrorLogging = false)
		{
			if (string.IsNullOrEmpty(logPath))
			{
				throw new ArgumentException("Log path cannot be null or empty.", nameof(logPath));
			}

			_logPath = logPath;
			_enableErrorLogging = enableErrorLogging;
			// For a logPath of C:\Logs\app.log this gives C:\Logs\LogManagerErrorLog.txt; when
			// error logging is off it stays null.
			_errorLogPath = _enableErrorLogging ? Path.Combine(Path.GetDirectoryName(_logPath) ?? string.Empty, "LogManagerErrorLog.txt") : null;

			string directory = Path.GetDirectoryName(_logPath)!;
			string filename = Path.GetFileName(_logPath);
			// A bare name such as app.log gives an empty directory and is rejected.
			if (string.IsNullOrEmpty(directory) || string.IsNullOrEmpty(filename))
			{
				throw new ArgumentException("Log path must include both a directory and a filename.", nameof(logPath));
			}

			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}

			try
			{
				lock (_lock)
				{
					// An existing file is kept and later messages append to it; only a missing
					// file gets the start header.
					if (!File.Exists(_logPath))
					{
						using var writer = new StreamWriter(_logPath, false, Encoding.UTF8);
						writer.WriteLine("=== Log Start ===");
						writer.Flush();
					}
				}
			}
			catch (Exception ex)
			{
				if (_enableErrorLogging)
				{
					LogError($"Failed to initialize log file: {ex.Message}");
				}
			}
		}

		private LogManager(string logPath, bool enableErrorLogging, string errorLogPath)
		{
			_logPath = logPath;
			_enableErrorLogging = enableErrorLogging;
			_errorLogPath = errorLogPath;
            // Because of this delete, the factory's existence check that follows finds no file and
            // writes a fresh header. A delete failure propagates to the factory's caller.
            if (File.Exists(_logPath)) File.Delete(_logPath);
			
		}

		public void Log(string message, LogLevel level)
		{
			if (level == LogLevel.Debug && !IsDebugEnabled)
				return;

			string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
			string logMessage = $"[{timestamp}] [{level}] {message}";

			try
			{
				lock (_lock)
				{
					// Opened in append mode and disposed after each message, so the file isn't
					// held open between calls.
					using var writer = new StreamWriter(_logPath, true, Encoding.UTF8);
					writer.WriteLine(logMessage);
					writer.Flush();
				}
			}
			catch (Exception ex)
			{
				if (_enableErrorLogging)
				{
					LogError($"Failed to write log to {_logPath}: {ex.Message}");
				}
			}
		}

		public async Task LogAsync(string message, LogLevel level)
		{
			if (level == LogLevel.Debug && !IsDebugEnabled)
				return;

			string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
			// A null message is logged as the text null instead of failing.
			string sanitizedMessage = message ?? "null";
			string logMessage = $"[{timestamp}] [{level}] {sanitizedMessage}";

			try
			{
				await _semaphore.WaitAsync();
				try
				{
					using var writer = new StreamWriter(_logPath, true, Encoding.UTF8);
					await writer.WriteLineAsync(logMessage);
					await writer.FlushAsync();
				}
				finally
				{
					_semaphore.Release();
				}
			}
			catch (Exception ex)
			{
				if (_enableErrorLogging)
				{
					LogError($"Failed to write log to {_logPath}: {ex.Message}");
				}
			}
		}

		private void LogError(string message)
		{
			// Returns early when error logging is off, which also covers the null path the factory
			// passes in that case.
			if (!_enableErrorLogging || string.IsNullOrEmpty(_errorLogPath))
				return;

			string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
			string logMessage = $"[{timestamp}] [Error] {message}";

			try
			{
				lock (_lock)
				{
					// There is no further fallback: exceptions here are swallowed, so a failing
					// error log can't throw into Log or LogAsync.
					using var writer = new StreamWriter(_errorLogPath, true);
					writer.WriteLine(logMessage);
				}
			}
			catch
			{
				// Silently fail
			}
		}

		/// <summary>
		/// Async counterpart of the public constructor, with the same path checks, but it replaces
		/// an existing log file rather than keeping it.
		/// </summary>
		public static async Task<LogManager> CreateLogManagerAsync(string logPath, bool enableErrorLogging = false)
		{
			if (string.IsNullOrEmpty(logPath))
			{
				throw new ArgumentException("Log path cannot be null or empty.", nameof(logPath));
			}

			string directory = Path.GetDirectoryName(logPath)!;
			string filename = Path.GetFileName(logPath);
			if (string.IsNullOrEmpty(directory) || string.IsNullOrEmpty(filename))
			{
				throw new ArgumentException("Log path must include both a directory and a filename.", nameof(logPath));
			}

			if (!Directory.Exists(directory))
			{
				await Task.Run(() => Directory.CreateDirectory(directory));
			}

			string? errorLogPath = enableErrorLogging ? Path.Combine(Path.GetDirectoryName(logPath) ?? string.Empty, "LogManagerErrorLog.txt") : null;
			// errorLogPath is null when error logging is off; LogError checks for that before
			// writing.
			var logManager = new LogManager(logPath, enableErrorLogging, errorLogPath!);

			try
			{
				await logManager._semaphore.WaitAsync();
				try
				{
					if (!File.Exists(logPath))
					{
						using var writer = new StreamWriter(logPath, false, Encoding.UTF8);
						await writer.WriteLineAsync("=== Log Start ===");
						await writer.FlushAsync();
					}
				}
				finally
				{
					logManager._semaphore.Release();
				}
			}
			catch (Exception ex)
			{
				if (logManager._enableErrorLogging)
				{
					logManager.LogError($"Failed to initialize log file: {ex.Message}");
				}
			}

			return logManager;
		}
	}
}
