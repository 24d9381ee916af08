using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using MivaRel.Components;
using Radzen;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MivaRel.Tests;

/// <summary>
/// Builds the app as the program does, on a settings folder of the tests' own, and renders its
/// Routes at a path.
/// </summary>
internal static class TestApp
{
	public static readonly string SettingsDirectory = Path.Combine(Path.GetTempPath(), "lsrm-tests-" + Environment.ProcessId) + Path.DirectorySeparatorChar;

	public static string SettingsFile => SettingsDirectory + "appsettings.json";

	// Constants.SettingsDirectory is read once, so the folder is set before any test runs.
	[ModuleInitializer]
	internal static void SetSettingsDirectory()
	{
		Directory.CreateDirectory(SettingsDirectory);
		Environment.SetEnvironmentVariable("LSRM_SETTINGS_DIRECTORY", SettingsDirectory);
	}

	public static MauiApp Create(bool testData, params string[] servers)
	{
		File.WriteAllText(SettingsFile, JsonSerializer.Serialize(new
		{
			Logging = new { LogLevel = new { Default = "Information" } },
			AppConfig = new { ServerList = servers, TimeoutCount = 30, RefreshSeconds = 600, TestData = testData, SelectedServer = "VM-ACAD-2025" }
		}));
		return MauiProgram.CreateMauiApp();
	}

	public static IRenderedComponent<Routes> RenderAt(this BunitContext context, MauiApp app, string path)
	{
		// Radzen's services need bUnit's navigation and JS runtime, not the web view's; the rest,
		// AppConfig among them, comes from the app.
		context.Services.AddRadzenComponents();
		context.Services.AddFallbackServiceProvider(app.Services);
		context.JSInterop.Mode = JSRuntimeMode.Loose;
		context.Services.GetRequiredService<NavigationManager>().NavigateTo(path);
		return context.Render<Routes>();
	}

	// Each element is found and fired on the renderer's thread, so no render can come between the
	// two. The handler goes on by itself; the tests wait for what it shows.
	public static void ClickButton(this IRenderedComponent<Routes> cut, string text)
	{
		cut.InvokeAsync(() => cut.FindAll("button").Single(button => button.TextContent.Trim().EndsWith(text)).Click()).Wait();
	}

	public static void SetValue(this IRenderedComponent<Routes> cut, string selector, object value)
	{
		cut.InvokeAsync(() => cut.Find(selector).Change(value)).Wait();
	}

	public static void WaitForText(this IRenderedComponent<Routes> cut, string text)
	{
		cut.WaitForAssertion(() => Assert.Contains(text, cut.Markup), TimeSpan.FromSeconds(10));
	}
}

/// <summary>
/// The remote service's stand-in, started as its own process on localhost:9000 for one test.
/// </summary>
internal sealed class RemoteServer : IDisposable
{
	public const string Address = "http://localhost:9000/api/";

	private readonly Process process;

	public readonly HttpClient Client = new HttpClient { BaseAddress = new Uri(Address) };

	public RemoteServer()
	{
		process = Process.Start(new ProcessStartInfo("dotnet", $"RemoteServer.dll --urls http://localhost:9000")
		{
			WorkingDirectory = AppContext.BaseDirectory,
			RedirectStandardOutput = true
		});
		for (var tries = 0; ; tries++)
		{
			try
			{
				Client.GetStringAsync("Server/Status").GetAwaiter().GetResult();
				return;
			}
			catch (HttpRequestException) when (tries < 100)
			{
				Thread.Sleep(100);
			}
		}
	}

	public string Get(string path) => Client.GetStringAsync(path).GetAwaiter().GetResult();

	public void Dispose()
	{
		process.Kill();
		process.WaitForExit();
	}
}

/// <summary>
/// A server on a loopback address of the tests' own, port 9000, for replies that the stand-in never
/// gives: a GET of a listed path answers with its body, any other request with 404.
/// </summary>
internal sealed class FixedServer : IDisposable
{
	public const string Host = "127.0.0.3";

	private readonly HttpListener listener = new HttpListener();

	public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

	public FixedServer(Dictionary<string, string> bodies)
	{
		listener.Prefixes.Add($"http://{Host}:9000/");
		listener.Start();
		Task.Run(async () =>
		{
			while (true)
			{
				var context = await listener.GetContextAsync();
				var request = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath;
				Requests.Enqueue(request);
				if (bodies.TryGetValue(context.Request.Url.AbsolutePath, out var body) && context.Request.HttpMethod == "GET")
					await context.Response.OutputStream.WriteAsync(System.Text.Encoding.UTF8.GetBytes(body));
				else
					context.Response.StatusCode = 404;
				context.Response.Close();
			}
		});
	}

	public void Dispose() => listener.Close();
}
