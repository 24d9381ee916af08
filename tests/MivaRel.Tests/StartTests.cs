using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebView.Maui;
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
		var app = TestApp.Create(true, "VM-ACAD-2025", "VM-Revit-2025");

		var config = app.Services.GetRequiredService<AppConfig>();
		Assert.Equal(new[] { "VM-ACAD-2025", "VM-Revit-2025" }, config.ServerList);
		Assert.True(config.TestData);
		Assert.Equal(600, config.RefreshSeconds);
		// The selection stored by an earlier run is cleared.
		Assert.Equal("", config.SelectedServer);

#pragma warning disable CS0618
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
	public void Activity_WithTestData_ShowsHeaderSampleServersAndBadges()
	{
		var cut = this.RenderAt(TestApp.Create(true, "VM-ACAD-2025", "VM-Revit-2025"), "/Activity");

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

		foreach (var (path, text) in new[] { ("/Settings", "Manage Settings"), ("/About", "Current Version"), ("/Activity", "Terminate") })
		{
			navigation.NavigateTo(path);
			cut.WaitForAssertion(() => Assert.Contains(text, cut.Markup));
			Assert.Equal(path, cut.Find("a.nav-link.active").GetAttribute("href"));
		}
	}
}
