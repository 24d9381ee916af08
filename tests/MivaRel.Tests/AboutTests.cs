/*
 * Renders the About page through the app's routes and checks three things: each version span ends
 * with the assembly's major.minor.build, the mail link's subject names that version, and the
 * button's title is the settings file path. It then clicks that button.
 */
using Bunit;
using Xunit;

namespace MivaRel.Tests;

public class AboutTests : BunitContext
{
	[Fact]
	public void About_ShowsVersionSupportMailAndOpensTheConfigFile()
	{
		var cut = this.RenderAt(TestApp.Create(true), "/About");
		var version = typeof(MauiProgram).Assembly.GetName().Version;
		var shown = $"{version.Major}.{version.Minor}.{version.Build}";

		Assert.All(cut.FindAll(".lsrm-about-version span"), span => Assert.EndsWith(shown, span.TextContent));
		Assert.Contains($"subject=LotSpec Remote Manager v{shown} Support Request", cut.Find("a[href^='mailto:']").GetAttribute("href"));
		Assert.Equal(TestApp.SettingsFile, cut.Find("button").GetAttribute("title"));

		// The stand-in for notepad.exe is found on PATH, as the README's start command sets it.
		var stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs"));
		var path = Environment.GetEnvironmentVariable("PATH");
		Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + path);
		try
		{
			cut.Find("button").Click();
		}
		finally
		{
			// PATH is restored even if the click throws, so later tests in the same process see
			// the original value.
			Environment.SetEnvironmentVariable("PATH", path);
		}
	}
}
