/*
 * Tests start the app the way the program does, through TestApp, which writes a settings file into
 * the tests' own folder before calling MauiProgram.CreateMauiApp. They then check the bound
 * AppConfig, the main page's web view, the console log, and pages that bUnit renders at a route.
 * RenderAt puts the app's service provider behind bUnit's own, so pages get AppConfig from the app
 * and navigation from bUnit. The tests run one at a time because they share the settings file and
 * Console.Out.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using MivaRel.Components;
using MivaRel.Components.Models;
using Xunit;

namespace MivaRel.Tests;

public class StartTests : BunitContext
{
	[Fact]
	public void CreateMauiApp_BindsSettingsAndHostsRoutesAtActivity()
	{
		// The settings file written here also holds SelectedServer "VM-ACAD-2025", RefreshSeconds
		// 600 and the TestData flag, which the asserts below check against the bound config.
		var app = TestApp.Create(true, "VM-ACAD-2025", "VM-Revit-2025");

		var config = app.Services.GetRequiredService<AppConfig>();
		Assert.Equal(new[] { "VM-ACAD-2025", "VM-Revit-2025" }, config.ServerList);
		Assert.True(config.TestData);
		Assert.Equal(600, config.RefreshSeconds);
		// The selection stored by an earlier run is cleared.
		Assert.Equal("", config.SelectedServer);

#pragma warning disable CS0618
		// MainPage is marked obsolete (CS0618), so the warning is turned off for this line only.
		var page = (ContentPage)((Application)app.Services.GetRequiredService<IApplication>()).MainPage;
#pragma warning restore CS0618
		var webView = Assert.IsType<BlazorWebView>(page.Content);
		Assert.Equal("wwwroot/index.html", webView.HostPage);
		Assert.Equal("/Activity", webView.StartPath);
		var root = Assert.Single(webView.RootComponents);
		Assert.Equal("#app", root.Selector);
		Assert.Equal(typeof(Routes), root.ComponentType);
	}

	[Fact]
	public void CreateMauiApp_WithoutSettingsFile_StartsWithTheDefaults()
	{
		// With no settings file, ServerList stays null, yet the Activity page must still render
		// and show "Terminate".
		File.Delete(TestApp.SettingsFile);
		var app = MauiProgram.CreateMauiApp();

		Assert.Null(app.Services.GetRequiredService<AppConfig>().ServerList);
		var cut = this.RenderAt(app, "/Activity");
		cut.WaitForText("Terminate");
	}

	[Fact]
	public void Logging_WritesApplicationAndVersionFromTheConfiguredLevel()
	{
		var output = new StringWriter();
		var console = Console.Out;
		// Console output is captured so log lines can be matched; the finally block restores the
		// original writer even when an assert fails.
		Console.SetOut(output);
		try
		{
			var app = TestApp.Create(true);
			app.Services.GetRequiredService<IApplication>();
			// App names the version of the entry assembly, which under a test runner is the runner's.
			Assert.Matches(@"Event \[LotSpec Remote Manager \d+\.\d+\.\d+\] Application started", output.ToString());
			Assert.Contains($"Platform {Environment.OSVersion.Platform}", output.ToString());

			output.GetStringBuilder().Clear();
			// Re-initialising at level Warning means the Information call must be dropped and only
			// the Error line written, which the single-line assert after the finally block checks.
			LotSpec.Logging.LogService.Initialize(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["Logging:LogLevel:Default"] = "Warning" }).Build(),
				"", "LotSpec Remote Manager", "2.3.1", "Unix", "Linux");
			LotSpec.Logging.LogService._logger.LogInformation("not written");
			LotSpec.Logging.LogService._logger.LogError("DoSave", new InvalidOperationException("broken"));
		}
		finally
		{
			Console.SetOut(console);
		}
		var line = Assert.Single(output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
		Assert.EndsWith("Error [LotSpec Remote Manager 2.3.1] DoSave: InvalidOperationException: broken", line);
	}

	[Fact]
	public void Activity_WithTestData_ShowsHeaderSampleServersAndBadges()
	{
		var cut = this.RenderAt(TestApp.Create(true, "VM-ACAD-2025", "VM-Revit-2025"), "/Activity");

		// There is one table per listed server, so two here; the wait allows up to 10 seconds for
		// the test data to appear.
		cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".lsrm-activity-table").Count), TimeSpan.FromSeconds(10));
		Assert.Contains("LotSpec Remote Manager", cut.Find(".lsrm-header").TextContent);
		var badges = cut.FindAll(".lsrm-server-header-badge").Select(b => b.TextContent.Trim());
		Assert.Equal(new[] { "Stopped", "Started" }, badges);
		Assert.Equal(5, cut.FindAll(".lsrm-activity-table-body tbody tr").Count);
		Assert.Contains("(26696) Revit 23.1.10.4", cut.Markup);
		Assert.Contains("Processing", cut.Markup);
	}

	[Fact]
	public void HeaderLinks_OpenEachPageAndUnderlineTheCurrentLink()
	{
		var cut = this.RenderAt(TestApp.Create(true), "/Activity");
		var navigation = Services.GetRequiredService<NavigationManager>();

		// Each pair is a path and a text only that page shows; after each navigation, the active
		// nav link's href must equal that path.
		foreach (var (path, text) in new[] { ("/Settings", "Manage Settings"), ("/About", "Current Version"), ("/Activity", "Terminate") })
		{
			navigation.NavigateTo(path);
			cut.WaitForAssertion(() => Assert.Contains(text, cut.Markup));
			Assert.Equal(path, cut.Find("a.nav-link.active").GetAttribute("href"));
		}
	}
}
