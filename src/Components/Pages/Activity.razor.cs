/*
 * Polls each configured server's HTTP API on port 9000 for its session list and status, shows the
 * result in an activity table, and sends start, stop, restart or terminate requests for the
 * selected server or session. A timer created during initialization reloads activity every
 * RefreshSeconds until Dispose stops it. Each load builds a fresh list, then swaps its contents
 * into serverList on the renderer's dispatcher, so the table component keeps the same list
 * instance. Action helpers store their HTTP reply in the shared response field, and the caller
 * reads its status right after awaiting them, then reports through the captured notification
 * component.
 */
using System.Net.Http.Json;
using System.Text.Json;
using LotSpec.Logging;
using MivaRel.Components.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;

namespace MivaRel.Components.Pages
{
	/// <summary>
	/// Registers the component as a routable page at /Activity.
	/// </summary>
	[Route("/Activity")]
	public class Activity : ComponentBase, IDisposable
	{

		[Inject]
		private NotificationService NotificationService { get; set; }

		/// <summary>
		/// Supplies the server names, refresh interval, test-data flag and the stored server and
		/// session selections used below.
		/// </summary>
		[Inject]
		private AppConfig appConfig { get; set; }

		/// <summary>
		/// Handed to the activity table by reference; it is only cleared and refilled, never
		/// reassigned, so the child sees every reload through the same instance.
		/// </summary>
		private List<ServerActivity> serverList = new();
		/// <summary>
		/// Written by StartServer, StopServer, RestartServer and TerminateSession, and read by
		/// DoServerAction and DoTerminateAction immediately after they await one of those helpers.
		/// </summary>
		HttpResponseMessage response = new();

		/// <summary>
		/// Assigned by the reference capture during rendering, so it is null until the first render
		/// has run.
		/// </summary>
		private LSRMNotification lsrmNotification;

		/// <summary>
		/// Drives the circular progress indicator; the indicator only appears when a render happens
		/// while this is true.
		/// </summary>
		private bool isProcessing = false;

		/// <summary>
		/// Created in CreateUpdateTimer and disposed in Dispose.
		/// </summary>
		private System.Timers.Timer timer;

		private const string PageStyle =
			"<style>\r\n" +
			"\t.lsrm-page-div {\r\n\t\tmin-width: 500px;\r\n\t}\r\n\r\n" +
			"\t.lsrm-waiting-div {\r\n\t\tdisplay: flex;\r\n\t\ttext-align: center;\r\n\t\twidth: 100%;\r\n\t}\r\n\r\n" +
			"\t.lsrm-activity-header-div {\r\n\t\tpadding-bottom: 1.1rem;  /* This matches the content top padding to place the buttons halfway to the tables*/\r\n\t}\r\n\r\n" +
			"\t.lsrm-activity-header-table {\r\n\t\tbackground-color: #ffffff;\r\n\t\tpadding: 10px;\r\n\t}\r\n\r\n" +
			"\t.lsrm-activity-header-table td {\r\n\t\tpadding-right:20px;\r\n\t}\r\n\r\n" +
			"\t\t.lsrm-small-icon {\r\n\t\t\tfont-size: 16px;\r\n\t\tpadding-right: 4px;\r\n\t\t}\r\n\r\n\r\n" +
			"</style>";

		/// <summary>
		/// Sequence numbers are literal constants per source position so Blazor can diff frames
		/// between renders; keep them stable when editing.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "lsrm-page-div");

			//Action button bar
			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "lsrm-activity-header-div");
			builder.OpenElement(4, "table");
			builder.AddAttribute(5, "class", "lsrm-activity-header-table");
			builder.OpenElement(6, "tr");

			builder.OpenElement(7, "td");
			builder.OpenElement(8, "button");
			builder.AddAttribute(9, "title", Constants.StartButtonText);
			builder.AddAttribute(10, "class", "lsrm-button");
			builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DoStart));
			builder.AddMarkupContent(12, "<span class=\"material-icons lsrm-small-icon\">directions_walk</span>Start");
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(13, "\r\n\t\t\t\t");

			builder.OpenElement(14, "td");
			builder.OpenElement(15, "button");
			builder.AddAttribute(16, "title", Constants.StopButtonText);
			builder.AddAttribute(17, "class", "lsrm-button");
			builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DoStop));
			builder.AddMarkupContent(19, "<span class=\"material-icons lsrm-small-icon\">back_hand</span>Stop");
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(20, "\r\n\t\t\t\t");

			builder.OpenElement(21, "td");
			builder.OpenElement(22, "button");
			builder.AddAttribute(23, "title", Constants.RestartButtonText);
			builder.AddAttribute(24, "class", "lsrm-button");
			builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DoRestart));
			builder.AddMarkupContent(26, "<span class=\"material-icons lsrm-small-icon\">restart_alt</span>Restart");
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(27, "\r\n\t\t\t\t");

			builder.OpenElement(28, "td");
			builder.OpenElement(29, "button");
			builder.AddAttribute(30, "title", Constants.TerminateButtonText);
			builder.AddAttribute(31, "class", "lsrm-button");
			builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DoTerminate));
			builder.AddMarkupContent(33, "<span class=\"material-icons lsrm-small-icon\">block</span>Terminate");
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(34, "\r\n\r\n");

			//Processing indicator
			builder.OpenElement(35, "div");
			builder.AddAttribute(36, "class", "lsrm-waiting-div");
			if (isProcessing)
			{
				builder.OpenComponent<RadzenProgressBarCircular>(37);
				builder.AddComponentParameter(38, "Value", 100d);
				builder.AddComponentParameter(39, "ShowValue", false);
				// Indeterminate mode animates continuously, so Value is not shown as progress.
				builder.AddComponentParameter(40, "Mode", ProgressBarMode.Indeterminate);
				builder.CloseComponent();
			}
			builder.CloseElement();
			builder.AddMarkupContent(41, "\r\n\r\n\r\n");

			//Server and session tables
			builder.OpenComponent<LSRMActivityTable>(42);
			// Passes the shared serverList instance, which LoadServerActivity refills in place.
			builder.AddComponentParameter(43, "serverList", serverList);
			builder.CloseComponent();
			builder.AddMarkupContent(44, "\r\n\r\n\r\n");

			//Notifications
			builder.OpenComponent<LSRMNotification>(45);
			// Keeps the rendered notification component so the action methods can call its Show
			// methods.
			builder.AddComponentReferenceCapture(46, reference => lsrmNotification = (LSRMNotification)reference);
			builder.CloseComponent();

			builder.CloseElement();
			builder.AddMarkupContent(47, "\r\n\r\n\r\n");
			builder.AddMarkupContent(48, PageStyle);
		}
			
		/// <summary>
		/// The timer starts before the first load, so a tick can begin another load while this one
		/// is still awaited. Only ArgumentException is caught here; anything else propagates to the
		/// framework.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			try
			{
				//Set an auto update timer
				CreateUpdateTimer();

				//Do the initial load of server activity
				await LoadServerActivity();
			}
			catch (ArgumentException oargEx) { 
				LogService._logger.LogError("OnInitializedAsync", oargEx);
				Console.WriteLine(oargEx.Message);
			}

			// Logged both after a successful load and after a caught ArgumentException.
			LogService._logger.LogInformation("OnInitializedAsync - Actitivity Page");
		}

		//Start button action
		private async Task DoStart()
		{	
			// Blazor renders after an async handler first yields and again when it completes, so
			// the indicator is visible while the request is pending and gone afterward.
			isProcessing = true;
			await DoServerAction("Start");
			isProcessing = false;
		}

		//Stop button action
		private async Task DoStop()
		{
			isProcessing = true;
			await DoServerAction("Stop");
			isProcessing = false;

		}
	
		//Restart button action
		private async Task DoRestart()
		{
			isProcessing = true;
			await DoServerAction("Restart");
			isProcessing = false;

		}

		//Session / Process terminate
		private async Task DoTerminate()
		{
			isProcessing = true;
			await DoTerminateAction();
			isProcessing = false;

		}

		/// <summary>
		/// Only the exact strings "Start", "Stop" and "Restart" select a request; the outcome is
		/// then judged from the response field that the chosen helper assigned.
		/// </summary>
		private async Task DoServerAction(string action)
		{
			string statusMessage = "";

			try
			{
				ServerActivity selectedServer = GetSelectedServer();

				// Either case sends no request and shows a warning whose text is built from the
				// action name.
				if (selectedServer == null || selectedServer.ServerName == "")
				{
					
					statusMessage = Constants.GetServerSelectionMessage(action);
					lsrmNotification.ShowWarningNotification(statusMessage);
					return;
				}

				if (action == "Start")
				{
					await StartServer(selectedServer);
				}
				else if (action == "Stop")
				{
					await StopServer(selectedServer);
				}
				else if (action == "Restart")
				{
					await RestartServer(selectedServer);
				}

				if (response.IsSuccessStatusCode)
				{
					statusMessage = Constants.GetServerSuccessMessage(action);
					lsrmNotification.ShowInfoNotification(statusMessage);

				}
				else
				{
					statusMessage = Constants.GetServerFailureMessage(action);
					lsrmNotification.ShowErrorNotification(statusMessage);

				}
			}
			catch (Exception oEx)
			{
				// statusMessage keeps the exception text, but the user is only shown the fixed
				// ServerConnectionError.
				statusMessage = oEx.Message;

				//Show Server Communication Notification
				lsrmNotification.ShowErrorNotification(Constants.ServerConnectionError);
				// The exception is logged in full, while the notification shows only the fixed
				// connection message.
				LogService._logger.LogError("DoServerAction", oEx);
			}

		}

		/// <summary>
		/// Sends a terminate request for the selected session to the server that reported it, using
		/// the ServerName stamped on the session during formatting.
		/// </summary>
		private async Task DoTerminateAction()
		{
			try
			{
				SessionActivity selectedSession = GetSelectedSession();

				// Sessions that went through FormatServerActivity always carry a "(pid) " prefix,
				// so a blank ProcessName can only come from an unformatted session object.
				if (selectedSession == null || selectedSession.ProcessName == "")
				{
					lsrmNotification.ShowWarningNotification(Constants.SessionSelectionTerminationWarning);
					return;
				}

				await TerminateSession(selectedSession);

				if (response.IsSuccessStatusCode)
				{
					lsrmNotification.ShowInfoNotification(Constants.SessionTerminated);

				}
				else
				{
					lsrmNotification.ShowErrorNotification(Constants.SessionTerminatedFailure);

				}
			}
			catch (Exception oEx)
			{
				// Network failures and HttpClient timeouts, which surface as
				// TaskCanceledException, are logged as warnings and anything else as an error; the
				// user sees the same connection message either way.
				if (oEx is HttpRequestException || oEx is TaskCanceledException)
				{
					LogService._logger.LogWarning(oEx.Message);
				}
				else
				{
					Console.WriteLine(oEx.Message);
					LogService._logger.LogError("DoTerminateAction", oEx);
				}

				//Show Server Communication Notification
				lsrmNotification.ShowErrorNotification(Constants.ServerConnectionError);
			}

		// Cleared here and again by DoTerminate after this returns.
		isProcessing = false;
		}

		private void CreateUpdateTimer()
		{
			//Default to 1 second in the event of zero or less configured
			int iTimer = 1000;

			if (appConfig.RefreshSeconds > 0)
			{
				// For example, RefreshSeconds 5 gives a 5000 ms interval, while 0 or a negative
				// value keeps the 1000 ms default.
				iTimer = appConfig.RefreshSeconds * 1000;
			}
			
			timer = new System.Timers.Timer(iTimer);

			// Elapsed fires on a thread-pool thread, so LoadServerActivity must reach the UI
			// through InvokeAsync; the async handler is not awaited by the timer, and with
			// AutoReset the next tick can start while a previous load is still running.
			timer.Elapsed += async (sender, e) =>
			{
				await LoadServerActivity();
			};
			timer.AutoReset = true;
			timer.Enabled = true;
		}

		/// <summary>
		/// Blazor disposes the page when the user navigates away; the timer stops polling with it.
		/// </summary>
		public void Dispose()
		{
			// Stops further Elapsed events once the page is disposed.
			timer?.Dispose();
		}

		/// <summary>
		/// Servers are queried one after another, each inside its own try block so one failing
		/// server does not stop the rest; the list shown on the page changes only in the final
		/// InvokeAsync step.
		/// </summary>
		private async Task LoadServerActivity()
		{
			// This local string shadows the HttpResponseMessage field of the same name, so polling
			// never overwrites an action's reply.
			string response = "";

			List<ServerActivity> serverListLoad = new();

			//Load Server Activity
			if (appConfig.ServerList != null)
			{
				foreach (var server in appConfig.ServerList)
				{
					serverListLoad.Add(new ServerActivity { ServerName = server });
				}
			}

			foreach (ServerActivity server in serverListLoad)
			{
				try
				{
					// With test data on, the sample text from GetDummyServerActivity replaces the
					// HTTP call, the status request is skipped, and a 1 second delay stands in for
					// each server's round trip.
					bool bTest = appConfig.TestData;

					if (bTest)
					{
						response = server.GetDummyServerActivity();

						//Set Processing Icon showing we are reaching out to the server to get the data
						isProcessing = true;

						//Introduce a delay of 1 second and wait for return before proceeding
						await Task.Delay(1000);
						
						isProcessing = false;
					}
					else
					{
						//Set Processing Icon showing we are reaching out to the server to get the data
						isProcessing = true;

						using HttpClient sharedClient = new HttpClient();
						sharedClient.Timeout = TimeSpan.FromSeconds(30);

						Uri uri = new Uri(string.Format("http://{0}:9000/api/Session", server.ServerName));

						//Request the session data
						response = await sharedClient.GetStringAsync(uri);
            			
						isProcessing = false;
					}

					SessionActivity[] jobDetail = null;

					// An empty body leaves jobDetail null, so the server keeps no session list and
					// no status for this load.
					if (response != "" ) 
					{
						jobDetail = JsonSerializer.Deserialize<SessionActivity[]>(response);
					}

					// The status request only runs after a session list was parsed; if the session
					// request throws, the catch below marks the server Unavailable instead.
					if (jobDetail != null)
					{
						// Format the server activity data
						FormatServerActivity(server, jobDetail);

						//Get Server Status
						if (!bTest)
						{
							isProcessing = true;

							using HttpClient newClient = new HttpClient();
							newClient.Timeout = TimeSpan.FromSeconds(30);
							Uri serverStatus = new Uri(string.Format("http://{0}:9000/api/Server/Status", server.ServerName));

							//Request the server status
							response = await newClient.GetStringAsync(serverStatus);
								
							isProcessing = false;

							// Only the exact body true counts as started; any other text, such as
							// True or a quoted string, gives Stopped.
							if (response == "true")
							{
								server.ServerStatus = "Started";
							}
							else
							{
								server.ServerStatus = "Stopped";
							}
						}
					}

				}
				catch (Exception oEx)
				{
					// Only connection errors and timeouts mark the server Unavailable; other
					// exceptions, such as a JsonException from a malformed body, are logged and
					// leave the status as it was.
					if (oEx is HttpRequestException || oEx is TaskCanceledException)
					{
						isProcessing = false;
						server.ServerStatus = "Unavailable";

						Console.WriteLine(oEx.Message);
					}
					else
					{
						Console.WriteLine(oEx.Message);
						LogService._logger.LogError("LoadServerActivity", oEx);
					}
				}
			}

			// Use InvokeAsync to run on the main thread and update the UI
			await InvokeAsync(() =>
			{
				// Runs on the renderer's dispatcher, so the table never sees the list half-filled
				// from a timer thread.
				serverList.Clear();

				//load list so the moved ones are connected to the serverList
				foreach (ServerActivity server in serverListLoad)
				{
					serverList.Add(server);
				}

				// Refresh the UI
				StateHasChanged();
			});

		}

		/// <summary>
		/// Returns the first server, in configured order, whose row flag is set or whose name
		/// equals the stored selection; when none match it returns a new ServerActivity rather than
		/// null. Each load creates new objects with isSelected unset, so the stored name in
		/// appConfig is what keeps a selection across refreshes.
		/// </summary>
		private ServerActivity GetSelectedServer()
		{
			ServerActivity retServer = new ();

			try
			{

				foreach (ServerActivity server in serverList)
				{
					//If the server is selected or there was a stored selection from refresh
					if (server.isSelected == true || appConfig.SelectedServer == server.ServerName)
					{
						retServer = server;
						break;
					}
				}
			}
			catch (Exception oEx)
			{
				Console.WriteLine(oEx.Message);
				LogService._logger.LogError("GetSelectedServer", oEx);
			}

			return retServer;
		}

		/// <summary>
		/// Returns the first session found across all servers whose row flag is set or whose
		/// ProcessId, as text, equals the stored selection; for example a stored "1234" matches
		/// ProcessId 1234. With no match it returns a new SessionActivity.
		/// </summary>
		private SessionActivity GetSelectedSession()
		{
			SessionActivity retSession = new();

			try
			{
				foreach (ServerActivity server in serverList)
				{
					if (server.SessionList != null)
					{
						foreach (SessionActivity session in server.SessionList)
						{
							//If the session is selected or there was a stored selection from refresh
							if (session.isSelected == true || appConfig.SelectedSession == session.ProcessId.ToString())
							{
								return session;
							}
						}
					}
				}
			}
			catch (Exception oEx)
			{
				Console.WriteLine(oEx.Message);
				LogService._logger.LogError("GetSelectedSession", oEx);
			}

			return retSession;
		}

		/// <summary>
		/// Changes the deserialized sessions in place: ProcessId 1234 with name app becomes "(1234)
		/// app", and CpuUsage 37.8 becomes 37 because Math.Truncate rounds toward zero.
		/// </summary>
		private void FormatServerActivity(ServerActivity server, SessionActivity[] sessionActivity)
		{
			List<SessionActivity> sessionList = new List<SessionActivity>();
			
			foreach (SessionActivity session in sessionActivity)
			{
				//Format Process Name with Process ID
				session.ProcessName = "(" + session.ProcessId.ToString() + ") " + session.ProcessName;

				//Truncate Decimal
				session.CpuUsage = (float)Math.Truncate(session.CpuUsage);

				//Setup refrence server name
				session.ServerName = server.ServerName;

				sessionList.Add(session);
			}

				// Local time of the load, set only when a session list was parsed.
				server.TimeStamp = DateTime.Now;

				server.SessionList = sessionList;

		}

		/// <summary>
		/// string.Format turns "{{ }}" into the body "{ }", an empty JSON object; the request uses
		/// a new HttpClient with its default 100 second timeout.
		/// </summary>
		private async Task StartServer(ServerActivity server)
		{
			using var sharedClient = new HttpClient();
			Uri uri = new Uri(string.Format("http://{0}:9000/api/Server/Start", server.ServerName));
			var content = new StringContent(string.Format("{{ }}"), System.Text.Encoding.UTF8, "application/json");
			response = await sharedClient.PostAsync(uri, content);
		}

		private async Task StopServer(ServerActivity server)
		{
			using var sharedClient = new HttpClient();
			Uri uri = new Uri(string.Format("http://{0}:9000/api/Server/Stop", server.ServerName));
			var content = new StringContent(string.Format("{{ }}"), System.Text.Encoding.UTF8, "application/json");
			response = await sharedClient.PostAsync(uri, content);
		}

		private async Task RestartServer(ServerActivity server)
		{
			using var sharedClient = new HttpClient();
			Uri uri = new Uri(string.Format("http://{0}:9000/api/Server/Restart", server.ServerName));
			var content = new StringContent(string.Format("{{ }}"), System.Text.Encoding.UTF8, "application/json");
			response = await sharedClient.PostAsync(uri, content);
		}

		private async Task TerminateSession(SessionActivity session)
		{
			using var sharedClient = new HttpClient();
			Uri uri = new Uri(string.Format("http://{0}:9000/api/Session/Terminate", session.ServerName));
			// For ProcessId 1234 the body is { "ProcessId":"1234" }, with the id sent as a JSON
			// string.
			var content = new StringContent(string.Format(" {{ \"ProcessId\":\"{0}\" }} ", session.ProcessId), System.Text.Encoding.UTF8, "application/json");
			response = await sharedClient.PostAsync(uri, content);
		}

	}

}
