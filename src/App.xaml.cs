/*
 * Builds the application: after the XAML components load, the constructor sets up the LotSpec log
 * service from the JSON settings file, logs the start, then shows MainPage. Any failure while
 * setting up logging is only written to the console, so the main page is still created without
 * logging.
 */
using MivaRel.Components.Components.Tools;
using MivaRel.Components.Models;
using Microsoft.Extensions.Configuration;
using System;
using System.Reflection;

namespace MivaRel
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            InitializeLogging();
            MainPage = new MainPage();
        }

        private void InitializeLogging()
        {
            try
            {
                //- initialize logger:
                string SettingsDirectory = "";
                string applicationName = "LotSpec Remote Manager";

                var version = Assembly.GetEntryAssembly()!.GetName().Version!.ToString();
                version = version.Substring(0, version.LastIndexOf("."));

                // The settings file is not optional, so if it is missing this call throws and
                // neither start entry below is written.
                LotSpec.Logging.LogService.Initialize(new ConfigurationBuilder()
                    .SetBasePath(Constants.SettingsDirectory)
                    .AddJsonFile(Constants.SettingsFile, optional: false, reloadOnChange: true)
                    .Build(),
                    SettingsDirectory,
                    applicationName,
                    version,
                    Environment.OSVersion.Platform.ToString(),
                    Environment.OSVersion.VersionString);

                LotSpec.Logging.LogService._logger.LogEvent("Application started");
                LotSpec.Logging.LogService._logger.LogInformation("Application started");

            }
            catch (Exception ex)
            { Console.WriteLine(ex.Message); }
        }
    }
}
