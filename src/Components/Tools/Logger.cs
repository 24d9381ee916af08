using Microsoft.Extensions.Logging;

namespace MivaRel.Components.Components.Tools
{
	/// <summary>
	/// Writes one console line a call: time, level, application name and version, message. Calls
	/// below the lowest level are dropped.
	/// </summary>
	public class Logger
	{
		private readonly string application;
		private readonly LogLevel lowestLevel;

		public Logger(string application, LogLevel lowestLevel)
		{
			this.application = application;
			this.lowestLevel = lowestLevel;
		}

		public void LogEvent(string message)
		{
			Write(LogLevel.Information, "Event", message);
		}

		public void LogInformation(string message)
		{
			Write(LogLevel.Information, "Information", message);
		}

		public void LogWarning(string message)
		{
			Write(LogLevel.Warning, "Warning", message);
		}

		public void LogError(string source, Exception ex)
		{
			Write(LogLevel.Error, "Error", $"{source}: {ex.GetType().Name}: {ex.Message}");
		}

		private void Write(LogLevel level, string label, string message)
		{
			if (level < lowestLevel)
				return;
			Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {label} [{application}] {message}");
		}
	}
}
