using MivaRel.Components.Components.Tools;
using MivaRel.Components.Models;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Radzen;
using System;
using System.IO;

namespace MivaRel
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            string webViewDataFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "MivaRel",
                "WebView2");
            // Set before any web view is created, since WebView2 reads this variable when it
            // starts.
            Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER", webViewDataFolder);

            var builder = MauiApp.CreateBuilder();
            var appConfig = new AppConfig();

            // If appsettings.json is missing or malformed, the message goes only to the console
            // and the app is built with the AppConfig defaults.
            try
            {
                #region AppSettings.json:
                var configBuilder = new ConfigurationBuilder()
                    .SetBasePath(Constants.SettingsDirectory)
                    .AddJsonFile(Constants.SettingsFile, optional: false, reloadOnChange: true);

                var config = configBuilder.Build();

                // Bind the AppConfig section to AppConfig
                // Keys absent from the section keep their AppConfig defaults.
                config.GetSection("AppConfig").Bind(appConfig);
                #endregion
            }
            catch (Exception ex)
            { Console.WriteLine(ex.Message); }

            // The stored selection of an earlier run is cleared, so no action falls on it.
            appConfig.Initialize();

            builder
                .UseMauiApp<App>()
                .ConfigureFonts(fonts =>
                {
                    // This alias must match the FontFamily used by the styles in App.xaml.
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                });

            builder.Services.AddMauiBlazorWebView();

            if (appConfig != null)
                builder.Services.AddSingleton<AppConfig>(appConfig);

            builder.Services.AddRadzenComponents();

            builder.Services.AddScoped<NotificationService>();
            builder.Services.AddScoped<DialogService>();

            return builder.Build();
        }
    }
}
