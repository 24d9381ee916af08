/*
 * Renders the Settings page and waits for a server's settings table. The tests edit fields by
 * their row title, press Save, Cancel, Add Server and Remove Server, and check the validation
 * errors and dialogs. They read the saved values back from the remote service and the server list
 * from the settings file.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Bunit;
using MivaRel.Components;
using MivaRel.Components.Models;
using Xunit;

namespace MivaRel.Tests;

public class SettingsTests : BunitContext
{
	/// <summary>
	/// Each row carries its setting's help text as its title, so a title selects that row's text
	/// box.
	/// </summary>
	private static string Row(string title) => $"tr[title=\"{title}\"] input";

	private IRenderedComponent<Routes> RenderSettings(bool testData, params string[] servers)
	{
		var cut = this.RenderAt(TestApp.Create(testData, servers), "/Settings");
		cut.WaitForAssertion(() => cut.Find(".lsrm-settings-table"), TimeSpan.FromSeconds(10));
		return cut;
	}

	[Fact]
	public void SampleServerForm_ShowsValuesValidatesAndWarnsOfQueueChanges()
	{
		var cut = RenderSettings(true, "VM-ACAD-2025");

		var dropDowns = cut.FindAll(".lsrm-settings-table .rz-dropdown-label");
		Assert.Equal("AutoCAD", dropDowns[0].TextContent.Trim());
		// Drop-downs appear in render order, server type first and session count second. The
		// sample server shows 3 sessions.
		Assert.Equal("3", dropDowns[1].TextContent.Trim());
		Assert.Equal(@"C:\Program Files\Autodesk\AutoCad 2025\AUTOCAD.exe", cut.Find(Row(Constants.ExecutableFileText)).GetAttribute("value"));

		cut.SetValue(Row(Constants.ExecutableFileText), @"C:\Program Files\Autodesk\acad.exe");
		cut.ClickButton("Save Changes");
		// The first path has no AutoCAD in it and fails. The next path has it, so validation moves
		// on to the dark time, where 0 fails.
		cut.WaitForText(Constants.ExecutableFileTextMissingAutocadError);

		cut.SetValue(Row(Constants.ExecutableFileText), @"C:\AutoCAD\acad.exe");
		cut.SetValue(Row(Constants.MaxServerDarkText), "0");
		cut.ClickButton("Save Changes");
		cut.WaitForText(Constants.MaxDarkTimeError);

		cut.SetValue(Row(Constants.DispatchQueueText), @"C:\Temp\Other");
		// Editing the queue opens the warning at once, before any save, in a dialog whose only
		// button is OK.
		cut.WaitForText(Constants.QueueChangeWarning);
		Assert.Equal("OK", cut.Find(".rz-dialog .lsrm-dialog-buttons-div").TextContent.Trim());
	}

	[Fact]
	public void StandInSettings_LoadSaveAndCancel_UnreachableServerFailsToLoad()
	{
		using var remote = new RemoteServer();
		var cut = RenderSettings(false, "localhost", "unknown.invalid");

		cut.SetValue(Row(Constants.ExecutableFileText), "/opt/AutoCAD/acad");
		cut.SetValue(Row(Constants.MaxServerDarkText), "40");
		cut.ClickButton("Save Changes");
		cut.WaitForText(Constants.ServerSettingsUpdated);
		// The service returns the saved settings under their written property names, such as
		// ExecFile and MaxDarkTime.
		var saved = JsonNode.Parse(remote.Get("Setting"));
		Assert.Equal("/opt/AutoCAD/acad", (string)saved["ExecFile"]);
		Assert.Equal("40", (string)saved["MaxDarkTime"]);

		cut.SetValue(Row(Constants.ExecutableFileText), "/elsewhere/AutoCAD");
		cut.ClickButton("Cancel Changes");
		// Cancel reloads the settings from the service, so the box returns to the saved value, not
		// the typed one.
		cut.WaitForAssertion(() => Assert.Equal("/opt/AutoCAD/acad", cut.Find(Row(Constants.ExecutableFileText)).GetAttribute("value")), TimeSpan.FromSeconds(10));

		// The click runs through the renderer's dispatcher. The second tab belongs to the
		// unreachable server, whose load fails.
		cut.InvokeAsync(() => cut.FindAll(".rz-tabview-nav a")[1].Click()).Wait();
		cut.WaitForText(Constants.ServerFailedToLoad);
	}

	[Fact]
	public void AddAndRemoveServer_ChangeTabsAndSettingsFile()
	{
		var cut = RenderSettings(true, "VM-ACAD-2025");
		// Reads AppConfig:ServerList from the settings file on disk.
		string[] SavedServers() => JsonNode.Parse(File.ReadAllText(TestApp.SettingsFile))["AppConfig"]["ServerList"].Deserialize<string[]>();
		void AddServer(string name)
		{
			cut.ClickButton("Add Server");
			cut.WaitForAssertion(() => cut.Find(".rz-dialog input"));
			cut.SetValue(".rz-dialog input", name);
			cut.ClickButton("Continue");
		}

		AddServer("VM-New");
		cut.WaitForText(Constants.ServerAdded);
		cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".rz-tabview-nav li").Count), TimeSpan.FromSeconds(10));
		Assert.Equal(new[] { "VM-ACAD-2025", "VM-New" }, SavedServers());
		// Saving the list keeps the file's other sections, such as Logging.
		Assert.Contains("\"Logging\"", File.ReadAllText(TestApp.SettingsFile));
		// vm-new differs from VM-New only in case and is still refused as existing. An empty name
		// is refused as well.
		AddServer("vm-new");
		cut.WaitForText(Constants.ServerExistsWarning);
		AddServer("");
		cut.WaitForText(Constants.ServerNotProvided);

		cut.InvokeAsync(() => cut.FindAll(".rz-tabview-nav a")[1].Click()).Wait();
		cut.ClickButton("Remove Server");
		cut.WaitForText("Are you sure you want to delete the server : VM-New?");
		cut.ClickButton("Cancel");
		cut.WaitForText(Constants.ServerRemoveCancelled);
		// Cancelling the confirmation leaves both servers in the file.
		Assert.Equal(2, SavedServers().Length);

		cut.ClickButton("Remove Server");
		cut.WaitForAssertion(() => cut.Find(".rz-dialog"));
		cut.ClickButton("Continue");
		cut.WaitForText(Constants.ServerRemoved);
		cut.WaitForAssertion(() => Assert.Single(cut.FindAll(".rz-tabview-nav li")), TimeSpan.FromSeconds(10));
		Assert.Equal(new[] { "VM-ACAD-2025" }, SavedServers());
	}

	[Fact]
	public void ServerAnsweringWithoutSettings_KeepsItsTabAndStopsTheSpinner()
	{
		// This server answers the settings request with an HTML page instead of JSON.
		using var server = new FixedServer(new() { ["/api/Setting"] = "<html>Service starting</html>" });
		var cut = this.RenderAt(TestApp.Create(false, "unknown.invalid", FixedServer.Host), "/Settings");

		cut.WaitForAssertion(() => Assert.Equal(new[] { "unknown.invalid", FixedServer.Host }, cut.FindAll(".rz-tabview-nav li").Select(tab => tab.TextContent.Trim())), TimeSpan.FromSeconds(10));
		// Both tabs remain, the failing one included. The waiting indicator has no children, so
		// the spinner is gone.
		Assert.Empty(cut.Find(".lsrm-waiting-div").Children);
	}
}
