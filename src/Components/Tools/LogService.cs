using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using MivaRel.Components.Components.Tools;

namespace LotSpec.Logging
{
	/// <summary>
	/// The application's shared logger. It writes to the console at Information before Initialize
	/// runs, so a failed Initialize still leaves a working logger.
	/// </summary>
	public static class LogService
	{
		public static Logger _logger = new Logger("", LogLevel.Information);

		/// <summary>
		/// The lowest level written comes from Logging:LogLevel:Default, Information when absent.
		/// </summary>
		public static void Initialize(IConfiguration configuration, string settingsDirectory, string applicationName, string version, string platform, string osVersion)
		{
			if (!Enum.TryParse(configuration["Logging:LogLevel:Default"], out LogLevel lowestLevel))
				lowestLevel = LogLevel.Information;
			_logger = new Logger($"{applicationName} {version}", lowestLevel);
			_logger.LogInformation($"Platform {platform}, {osVersion}");
		}
	}
}
