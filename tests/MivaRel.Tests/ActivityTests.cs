/*
 * Renders the Activity page for a given server list and waits until each server has its header
 * badge. The tests then drive checkboxes and the Start, Stop, Restart and Terminate buttons. They
 * check the texts the page shows, the app's selection state and, through Get, the status and
 * session list that the remote service reports.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MivaRel.Components;
using MivaRel.Components.Models;
using Xunit;

namespace MivaRel.Tests;

public class ActivityTests : BunitContext
{
	/// <summary>
	/// Trimmed badge texts in page order. There is one badge per server header, so the length
	/// counts rendered servers.
	/// </summary>
	private static string[] Badges(IRenderedComponent<Routes> cut) =>
		cut.FindAll(".lsrm-server-header-badge").Select(badge => badge.TextContent.Trim()).ToArray();

	private IRenderedComponent<Routes> RenderActivity(params string[] servers)
	{
		var cut = this.RenderAt(TestApp.Create(false, servers), "/Activity");
		// Servers load asynchronously, so this waits up to ten seconds until every listed server
		// shows its badge.
		cut.WaitForAssertion(() => Assert.Equal(servers.Length, Badges(cut).Length), TimeSpan.FromSeconds(10));
		return cut;
	}

	[Fact]
	public void StandInShowsStoppedWithoutSessions_UnknownHostUnavailableAndFailsToStart()
	{
		using var remote = new RemoteServer();
		var cut = RenderActivity("localhost", "unknown.invalid");

		// localhost answers as a stopped server. The .invalid name cannot resolve, so that server
		// is shown as Unavailable.
		Assert.Equal(new[] { "Stopped", "Unavailable" }, Badges(cut));
		var tables = cut.FindAll(".lsrm-activity-table");
		Assert.Empty(tables[0].QuerySelectorAll("tbody tr"));
		// The stopped server's table has no body rows, while the unreachable one shows a message
		// in their place.
		Assert.Contains("No sessions running on this server", tables[1].TextContent);

		// Checking the unreachable server makes Start target it, and the failed call shows the
		// connection error.
		cut.SetValue("input[id='unknown.invalid']", true);
		cut.ClickButton("Start");
		cut.WaitForText(Constants.ServerConnectionError);
	}

	[Fact]
	public void Checkboxes_KeepOnlyTheLastServerAndSessionSelected()
	{
		// No remote service is started here, so the servers and the sessions 16524 and 26696 come
		// from the app's test data.
		var app = TestApp.Create(true, "VM-ACAD-2025", "VM-Revit-2025");
		var config = app.Services.GetRequiredService<AppConfig>();
		var cut = this.RenderAt(app, "/Activity");
		cut.WaitForAssertion(() => Assert.Equal(2, Badges(cut).Length), TimeSpan.FromSeconds(10));

		cut.SetValue("input[id='VM-ACAD-2025']", true);
		cut.SetValue("input[id='VM-Revit-2025']", true);
		Assert.Equal("VM-Revit-2025", config.SelectedServer);
		// Checking a second server unchecks the first through the setCheckboxState JS call, with
		// the first server's id and false.
		Assert.Contains(JSInterop.Invocations["setCheckboxState"], call => "VM-ACAD-2025".Equals(call.Arguments[0]) && false.Equals(call.Arguments[1]));

		cut.SetValue("input[id='16524']", true);
		cut.SetValue("input[id='26696']", true);
		Assert.Equal("26696", config.SelectedSession);
		// For sessions the call receives the process id as a number, not as a string.
		Assert.Contains(JSInterop.Invocations["setCheckboxState"], call => 16524.Equals(call.Arguments[0]));

		cut.SetValue("input[id='VM-Revit-2025']", false);
		// Unchecking the selected server leaves an empty string, not null.
		Assert.Equal("", config.SelectedServer);
	}

	[Fact]
	public void StartStopRestart_ActOnTheCheckedServer()
	{
		using var remote = new RemoteServer();
		var cut = RenderActivity("localhost");

		cut.ClickButton("Start");
		cut.WaitForText("Please select a server to start");
		// Without a checked server, Start only warns and the service stays stopped.
		Assert.Equal("false", remote.Get("Server/Status"));

		cut.SetValue("input[id='localhost']", true);
		cut.ClickButton("Start");
		cut.WaitForText("Server started successfully");
		Assert.Equal("true", remote.Get("Server/Status"));
		// Restart must change the session list, so the list after Start is kept for comparison.
		var started = remote.Get("Session");

		// A reload of the page lists the sessions that Start opened.
		var navigation = Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>();
		navigation.NavigateTo("/About");
		// Leaving the page and coming back makes it load again, and it then lists the session that
		// Start opened.
		navigation.NavigateTo("/Activity");
		cut.WaitForAssertion(() => Assert.Single(cut.FindAll(".lsrm-activity-table-body tbody tr")), TimeSpan.FromSeconds(10));

		cut.ClickButton("Restart");
		cut.WaitForText("Server restarted successfully");
		Assert.NotEqual(started, remote.Get("Session"));

		cut.ClickButton("Stop");
		cut.WaitForText("Server stopped successfully");
		Assert.Equal("false", remote.Get("Server/Status"));
		// Stop clears the sessions, so the list is an empty JSON array.
		Assert.Equal("[]", remote.Get("Session"));
	}

	[Fact]
	public void Terminate_ClosesTheCheckedSession()
	{
		using var remote = new RemoteServer();
		// The service is started over HTTP before rendering, so its session is there on the first
		// load.
		remote.Client.PostAsync("Server/Start", null).GetAwaiter().GetResult();
		var cut = RenderActivity("localhost");

		// With no session checked, Terminate only shows the selection warning.
		cut.ClickButton("Terminate");
		cut.WaitForText(Constants.SessionSelectionTerminationWarning);

		cut.SetValue(".lsrm-activity-table-body tbody input", true);
		cut.ClickButton("Terminate");
		cut.WaitForText(Constants.SessionTerminated);
		Assert.Equal("[]", remote.Get("Session"));
	}

	[Fact]
	public void Terminate_GoesToTheFirstServerWhenTwoListTheSameProcessId()
	{
		using var remote = new RemoteServer();
		remote.Client.PostAsync("Server/Start", null).GetAwaiter().GetResult();
		// The second server replays the first one's session list and reports itself started, so
		// both list the same process id.
		using var mirror = new FixedServer(new() { ["/api/Session"] = remote.Get("Session"), ["/api/Server/Status"] = "true" });
		var cut = RenderActivity("localhost", FixedServer.Host);

		// Checking the session of the first server checks the one with its process id on the second.
		cut.SetValue(".lsrm-activity-table-body tbody input", true);
		cut.ClickButton("Terminate");
		cut.WaitForText(Constants.SessionTerminated);
		Assert.Equal("[]", remote.Get("Session"));
		// The mirror gets only GET requests, so the terminate request went to the first server
		// alone.
		Assert.DoesNotContain(mirror.Requests, request => request.StartsWith("POST"));
	}

	[Fact]
	public void LeavingThePage_StopsThePolling()
	{
		using var server = new FixedServer(new() { ["/api/Session"] = "[]", ["/api/Server/Status"] = "false" });
		var app = TestApp.Create(false, FixedServer.Host);
		// A one-second refresh lets the ten-second wait see at least two session requests.
		app.Services.GetRequiredService<AppConfig>().RefreshSeconds = 1;
		var cut = this.RenderAt(app, "/Activity");
		cut.WaitForAssertion(() => Assert.True(server.Requests.Count(request => request.EndsWith("/api/Session")) >= 2), TimeSpan.FromSeconds(10));

		Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().NavigateTo("/About");
		// The 1.5-second pause lets a request already in flight finish. The count must then stay
		// the same for 2.5 seconds, which is more than two refresh periods.
		Thread.Sleep(1500);
		var polled = server.Requests.Count;
		Thread.Sleep(2500);
		Assert.Equal(polled, server.Requests.Count);
	}
}
