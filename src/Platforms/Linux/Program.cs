using Microsoft.AspNetCore.Components.WebView.Maui;

namespace MivaRel
{
	/// <summary>
	/// The program's start on this machine. The app is built as MAUI builds it; its MainPage's web
	/// view is then shown by a browser at the address given as the first argument.
	/// </summary>
	public static class Program
	{
		public static async Task Main(string[] args)
		{
			var mauiApp = MauiProgram.CreateMauiApp();

			// Resolving the application creates App, which sets up logging and its MainPage.
			var app = (Application)mauiApp.Services.GetRequiredService<IApplication>();
			var webView = (BlazorWebView)((ContentPage)app.MainPage).Content;

			await webView.RunAsync(mauiApp.Services, args.Length > 0 ? args[0] : "http://localhost:5080/");
		}
	}
}
