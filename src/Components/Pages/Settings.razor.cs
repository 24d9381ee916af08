/*
 * Serves the settings page as a hand-built render tree: it lists each configured server as a tab,
 * fetches each server's settings over HTTP and posts edits back to it. The server names in the
 * injected config decide which settings are fetched. Page and config lists change together when a
 * server is added or removed. Each button handler catches its own exceptions and reports them
 * through the captured notification component. serverList is rebuilt in config order, so the
 * selected tab index also picks the right entry in the config list.
 */
using MivaRel.Components.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using System.Net.Http.Json;
using System.Text.Json;

namespace MivaRel.Components.Pages
{
	[Route("/Settings")]
	public class Settings : ComponentBase
	{
		/// <summary>
		/// Set by the component reference capture during render, so it is only usable from handlers
		/// that run after the first render.
		/// </summary>
		private LSRMNotification lsrmNotification;
		[Inject]
		private DialogService DialogService { get; set; }
		[Inject]
		private AppConfig appConfig { get; set; }

		/// <summary>
		/// Holds one entry per name in appConfig.ServerList, in the same order, so a tab index can
		/// index both lists.
		/// </summary>
		private List<ServerSettings> serverList = new List<ServerSettings>();  //use with blazor objects
		/// <summary>
		/// Written by SaveServerSettings and read by DoSave right after it, so the save call must
		/// finish before the status check.
		/// </summary>
		private HttpResponseMessage response = new HttpResponseMessage();
		private string message = "";
		/// <summary>
		/// Index of the active tab, kept current by the tabs' SelectedIndexChanged callback and
		/// read by GetSelectedServer and DoRemoveServer.
		/// </summary>
		private int selectedTab = 0;
		/// <summary>
		/// Controls whether the circular progress bar is rendered while settings are being fetched.
		/// </summary>
		private bool isProcessing = false;

		/// <summary>
		/// Sequence numbers are fixed per call site so the renderer can diff successive renders;
		/// the tab loop reuses 28 to 34 for every server.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "lsrm-page-div");
			builder.AddMarkupContent(2, "<div class=\"lsrm-settings-header\">\r\n\t\tManage Settings\r\n\t</div>\r\n\t");
			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "lsrm-description-div");
			builder.AddContent(5, Constants.ManageSettingsDesc);
			builder.CloseElement();
			builder.AddMarkupContent(6, "\r\n\r\n\r\n\t");

			builder.OpenElement(7, "div");
			builder.AddAttribute(8, "class", "lsrm-settings-buttons-div");
			builder.OpenElement(9, "button");
			builder.AddAttribute(10, "class", "lsrm-button");
			builder.AddAttribute(11, "title", Constants.AddServerButtonText);
			builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DoAddServer));
			builder.AddContent(13, "Add Server");
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(14, "\r\n\r\n\t");

			builder.OpenElement(15, "div");
			builder.AddAttribute(16, "class", "lsrm-waiting-div");
			if (isProcessing)
			{
				builder.OpenComponent<RadzenProgressBarCircular>(17);
				builder.AddComponentParameter(18, "Value", 100d);
				builder.AddComponentParameter(19, "ShowValue", false);
				builder.AddComponentParameter(20, "Mode", ProgressBarMode.Indeterminate);
				builder.CloseComponent();
			}
			builder.CloseElement();
			builder.AddMarkupContent(21, "\r\n\r\n");

			builder.OpenElement(22, "div");
			builder.AddAttribute(23, "class", "lsrm-settings-tabs-div");
			builder.OpenComponent<RadzenTabs>(24);
			builder.AddComponentParameter(25, "SelectedIndex", selectedTab);
			// Copies the user's tab choice back into selectedTab so the next render passes the
			// same index and the handlers act on the visible server.
			builder.AddComponentParameter(26, "SelectedIndexChanged", EventCallback.Factory.Create<int>(this, value => { selectedTab = value; }));
			builder.AddAttribute(27, "Tabs", (RenderFragment)(tabsBuilder =>
			{
				// One tab per server; a server whose fetch failed still gets a tab so tab
				// positions keep matching serverList indices.
				foreach (var itemServer in serverList)
				{
					tabsBuilder.OpenComponent<RadzenTabsItem>(28);
					tabsBuilder.AddComponentParameter(29, "Text", itemServer.ServerName);
					tabsBuilder.AddAttribute(30, "ChildContent", (RenderFragment)(itemBuilder =>
					{
						if (itemServer.ServerLoaded())
						{
							itemBuilder.OpenComponent<LSRMSettingsTable>(31);
							itemBuilder.AddComponentParameter(32, "data", itemServer);
							itemBuilder.CloseComponent();
						}
						else
						{
							itemBuilder.OpenElement(33, "p");
							itemBuilder.AddContent(34, Constants.ServerFailedToLoad);
							itemBuilder.CloseElement();
						}
					}));
					tabsBuilder.CloseComponent();
				}
			}));
			builder.CloseComponent();
			builder.CloseElement();
			builder.AddMarkupContent(35, "\r\n\r\n\r\n\t");

			builder.OpenElement(36, "div");
			builder.AddAttribute(37, "class", "lsrm-settings-buttons-div");
			builder.OpenElement(38, "button");
			builder.AddAttribute(39, "class", "lsrm-button");
			builder.AddAttribute(40, "title", Constants.RemoveServerButtonText);
			builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DoRemoveServer));
			builder.AddContent(42, "Remove Server");
			builder.CloseElement();
			builder.AddMarkupContent(43, "\r\n\t\t");
			builder.OpenElement(44, "button");
			builder.AddAttribute(45, "class", "lsrm-button");
			builder.AddAttribute(46, "title", Constants.CancelButtonText);
			builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DoCancel));
			builder.AddContent(48, "Cancel Changes");
			builder.CloseElement();
			builder.AddMarkupContent(49, "\r\n\t\t");
			builder.OpenElement(50, "button");
			builder.AddAttribute(51, "class", "lsrm-button");
			builder.AddAttribute(52, "title", Constants.SaveButtonText);
			builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DoSave));
			builder.AddContent(54, "Save Changes");
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(55, "\r\n\r\n\t<div class=\"lsrm-spacer\"></div>\r\n\r\n\r\n");

			builder.OpenComponent<LSRMNotification>(56);
			// Captures the rendered notification instance so handlers can show messages through
			// it.
			builder.AddComponentReferenceCapture(57, reference => lsrmNotification = (LSRMNotification)reference);
			builder.CloseComponent();
			builder.CloseElement();
			builder.AddMarkupContent(58, "\r\n\r\n\r\n");
			builder.AddMarkupContent(59, "<style>\r\n\t\r\n\t.lsrm-page-div {\r\n\t\tmin-width: 500px;\r\n\t}\r\n\r\n\t.lsrm-waiting-div {\r\n\t\ttext-align: center;\r\n\t\twidth: 100%;\r\n\t\tmin-width: 500px;\r\n\t}\r\n\r\n\t.lsrm-settings-header {\r\n\t\tdisplay: flex;\r\n\t\tjustify-content: space-between;\r\n\t\tfont-size: 30px;\r\n\t\tfont-weight: bold;\r\n\t}\r\n\r\n\t.lsrm-description-div {\r\n\t\tpadding-bottom: 30px;\r\n\t}\r\n\r\n\t.lsrm-settings-tabs-div {\r\n\t\tmin-width: 500px;\r\n\t}\r\n\r\n\t.lsrm-settings-buttons-div {\r\n\t\tdisplay: flex;\r\n\t\tjustify-content: flex-end;\r\n\t\tmargin-top: 20px;\r\n\t}\r\n\r\n\t.lsrm-spacer {\r\n\t\theight: 50px; /* Adjust the value as needed */\r\n\t}\r\n</style>");
		}

		/// <summary>
		/// Checks run in order: a selected, named server, a loaded server, a valid executable path,
		/// then a positive MaxDarkTime, and the first failure shows its message and stops before
		/// any request is sent.
		/// </summary>
		private async Task DoSave()
		{
			try
			{
				var server = GetSelectedServer();
				if (server == null || server.ServerName == "")
				{
					lsrmNotification.ShowWarningNotification(Constants.ServerNotIdentified);
					return;
				}
				if (!server.ServerLoaded())
				{
					lsrmNotification.ShowWarningNotification(Constants.ServerNotLoaded);
					return;
				}

				if (!IsExecutableFileTextGood())
					return;

				// An empty value is rejected before parsing; a non-numeric value such as "abc"
				// makes int.Parse throw, which the catch below shows as an error.
				if (server.MaxDarkTime == "" || int.Parse(server.MaxDarkTime) <= 0)
				{
					lsrmNotification.ShowErrorNotification(Constants.MaxDarkTimeError);
					return;
				}


				// A non-success HTTP status does not throw here, so the status is checked on the
				// shared response field and its reason phrase is appended to the error.
				await SaveServerSettings(server);
				if(response.IsSuccessStatusCode)
					lsrmNotification.ShowInfoNotification(Constants.ServerSettingsUpdated);
				else
					lsrmNotification.ShowErrorNotification(Constants.ServerSettingsNotUpdated + response.ReasonPhrase);
				return;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				lsrmNotification.ShowErrorNotification(message);
				Console.WriteLine(ex.Message);
                LotSpec.Logging.LogService._logger.LogError("DoSave", ex);
            }
		}

		/// <summary>
		/// Requires a selected server whose ExecFile is non-empty and contains its ServerType,
		/// compared ignoring case.
		/// </summary>
		private bool IsExecutableFileTextGood()
		{
			var server = GetSelectedServer();
			if (server == null || server.ServerName == "")
				return false;

			if(server.ExecFile == "")
			{
				lsrmNotification.ShowErrorNotification(Constants.ExecutableFileTextMissingError);
				return false;
			}

			// For ServerType "Alpha" and ExecFile "C:\Tools\ALPHA.exe", the type becomes "alpha",
			// the path contains it, and the check passes.
			var serverType = server.ServerType.ToLower();

			if (!server.ExecFile.Contains(serverType, StringComparison.OrdinalIgnoreCase))
			{
				switch(serverType)
				{
					case "autocad":
						lsrmNotification.ShowErrorNotification(Constants.ExecutableFileTextMissingAutocadError);
						break;
					case "revit":
						lsrmNotification.ShowErrorNotification(Constants.ExecutableFileTextMissingRevitError);
						break;
				}
				// A type matching neither case still fails here, just without a notification.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Discards unsaved edits by fetching every server's settings again and replacing the page
		/// list.
		/// </summary>
		private async Task DoCancel()
		{
			try
			{
				await LoadServerSettings();
				StateHasChanged();
				return;
			}
			catch (Exception ex)
			{
				lsrmNotification.ShowErrorNotification(ex.Message);
				Console.WriteLine(ex.Message);
                LotSpec.Logging.LogService._logger.LogError("DoCancel", ex);
            }
		}

		/// <summary>
		/// Asks for a server name in a dialog with a text field; a null or empty result, such as a
		/// closed dialog, leads to the "not provided" warning.
		/// </summary>
		private async Task DoAddServer()
		{
			try
			{
				var msg = Constants.ServerAdditionPrompt; 
				var result = await DialogService.OpenAsync<LSRMDialog>("Information",new Dictionary<string, object>() { { "Message", msg }, { "ShowTextEntry", true } });

				if (result!=null && result != "")
				{
					// Spaces are stripped, so "my server" is stored as "myserver".
					result = result.Replace(" ", "");
					// Duplicates are matched ignoring case, so "Srv1" is refused when "srv1"
					// already exists.
					if (serverList.Any(obj => obj.ServerName.ToLower() == result.ToLower()))
					{
						lsrmNotification.ShowWarningNotification(Constants.ServerExistsWarning);
						return;
					}

					var addServer = new ServerSettings();
					addServer.ServerName = result;
					serverList.Add(addServer);

					// The config list may be null before the first server is added.
					if(appConfig.ServerList == null)
						appConfig.ServerList = new List<string>();

                    // The name is appended to both lists at their ends, which keeps them
                    // index-aligned, and the config is saved before the reload reads it.
                    appConfig.ServerList.Add(result);
					appConfig.SaveConfig();

                    lsrmNotification.ShowInfoNotification(Constants.ServerAdded);
					await LoadServerSettings();
					StateHasChanged();
					return;
				}
				lsrmNotification.ShowWarningNotification(Constants.ServerNotProvided);
				return;
			}
			catch (Exception ex)
			{
				lsrmNotification.ShowErrorNotification(ex.Message);
				Console.WriteLine(ex.Message);
				LotSpec.Logging.LogService._logger.LogError("DoAddServer", ex);
			}
		}


		/// <summary>
		/// Removes the server on the selected tab after confirmation.
		/// </summary>
		private async Task DoRemoveServer()
		{
			try
			{
				var server = GetSelectedServer();

				if (server == null)
				{
					lsrmNotification.ShowWarningNotification(Constants.ServerNotProvided);
					return;
				}

				var msg = string.Format(Constants.RemoveServerValidation,server.ServerName); //warning level
				var result = await DialogService.OpenAsync<LSRMDialog>("Warning",new Dictionary<string, object>() { { "Message", msg } });

				if (result == true)
				{
					// Relies on serverList and appConfig.ServerList sharing order, so the same
					// index drops the same server from both.
					serverList.RemoveAt(selectedTab);
					appConfig.ServerList.RemoveAt(selectedTab);
					appConfig.SaveConfig();
					lsrmNotification.ShowInfoNotification(Constants.ServerRemoved);
					// Resets to the first tab because the old index may now be past the end of the
					// shorter list.
					selectedTab = 0;
					await LoadServerSettings();
					StateHasChanged();
					return;
				}
				lsrmNotification.ShowInfoNotification(Constants.ServerRemoveCancelled);
				return;
			}
			catch (Exception ex)
			{
				lsrmNotification.ShowErrorNotification(ex.Message);
				Console.WriteLine(ex.Message);
				LotSpec.Logging.LogService._logger.LogError("DoRemoveServer", ex);
			}
		}

		

		/// <summary>
		/// Only ArgumentException is caught here; LoadServerSettings handles its own per-server and
		/// swap failures.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			try
			{
				await LoadServerSettings();
				StateHasChanged();
			}
			catch(ArgumentException ex)
			{
                LotSpec.Logging.LogService._logger.LogError("OnInitializedAsync", ex);
                Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Builds a new list off to the side and swaps it in at the end, so the page never renders
		/// a half-built list.
		/// </summary>
		private async Task LoadServerSettings()
		{
			// This local shadows the response field; it holds the raw JSON for the current server.
			string response = "";
			List<ServerSettings> serverListLoad = new List<ServerSettings>();
						
			// With no configured servers the loop is skipped and the page list is cleared.
			if (appConfig.ServerList!=null) 
			{
				foreach (string server in appConfig.ServerList)
				{
					// Every path through this try or its catch adds exactly one entry for the
					// server, keeping one entry per configured name.
					try
					{
						if(appConfig.TestData)
						{
							response = GetDummyServerSettings(server);
							isProcessing=true;
							// Simulates a network delay when test data is enabled.
							await Task.Delay(1000);
							isProcessing = false;
						}
						else { 
							isProcessing = true;

							using var httpClient = new HttpClient();
							httpClient.Timeout = TimeSpan.FromSeconds(30); //give plenty of time

							// The server name is used directly as the host, with a fixed port and
							// path.
							var uri = new Uri($"http://{server}:9000/api/Setting");
							response = await httpClient.GetStringAsync(uri);
							
							isProcessing = false;
						}
						// A response that deserializes to null still yields a name-only
						// placeholder below.
						var serverSettings = JsonSerializer.Deserialize<ServerSettings>(response);
						if (serverSettings != null)
						{
							serverSettings.FormatForDisplay();
							serverListLoad.Add(serverSettings);
						}
						else //server is bad or no data
						{
							serverListLoad.Add(new ServerSettings { ServerName = server });
						}
						continue;
					}
					catch (Exception ex)
					{
						// Clearing the flag here keeps the spinner from staying on after a failed
						// fetch.
						isProcessing = false;
						serverListLoad.Add(new ServerSettings { ServerName = server });
						// Connection failures and timeouts are logged as warnings only; other
						// errors are written to the console and logged as errors.
						if(ex is HttpRequestException || ex is TaskCanceledException)
						{
							LotSpec.Logging.LogService._logger.LogWarning(ex.Message);
							continue;
						}
						Console.WriteLine(ex.Message);
                        LotSpec.Logging.LogService._logger.LogError("LoadServerSettings", ex);
                    }
				}
			}

			try
			{
				// Runs the swap and re-render on the component's dispatcher, so the list is
				// replaced in one step there.
				await InvokeAsync(() => {
					serverList.Clear();
					foreach (ServerSettings serverLoad in serverListLoad)
					{
						serverList.Add(serverLoad);
					}
					StateHasChanged();
				});
			}catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
                LotSpec.Logging.LogService._logger.LogError("LoadServerSettings", ex);

            }
		}
        /// <summary>
        /// Posts the selected server's settings as UTF-8 JSON to the same address that
        /// LoadServerSettings reads from.
        /// </summary>
        private async Task SaveServerSettings(ServerSettings server)
        {
			using var httpClient = new HttpClient();
			var uri = new Uri($"http://{server.ServerName}:9000/api/Setting");

			// Serializes the mapped form of the settings rather than the display object itself.
			var jsonData = JsonSerializer.Serialize(server.MapFromServerSettings());

			using var content = new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");

			response = await httpClient.PostAsync(uri, content);
		}

		/// <summary>
		/// Returns canned JSON used when TestData is set: two specific names get filled-in
		/// settings, and any other name gets mostly empty fields with SessionCount "1".
		/// </summary>
		private string GetDummyServerSettings(string serverName)
		{
			string serverSettingsJSON = "";

			if(serverName == "VM-ACAD-2025")
			{
				serverSettingsJSON = "{\r\n\t\t\t\t\"ServerName\":\""+$"{serverName}"+"\",\r\n\t\t\t\t\"TabName\":\"Server One\",\r\n\t\t\t\t\"ServerType\":\"AutoCAD\",\r\n\t\t\t\t\"QueueName\":\"C:\\\\Temp\\\\Queue\",\r\n\t\t\t\t\"SessionCount\":\"3\",\r\n\t\t\t\t\"StartUpArg\":\"\",\r\n\t\t\t\t\"ExecFile\":\"C:\\\\Program Files\\\\Autodesk\\\\AutoCad 2025\\\\AUTOCAD.exe\",\r\n\t\t\t\t\"MaxFailedJobs\":\"3\",\r\n\t\t\t\t\"StartupTime\":\"10\",\r\n\t\t\t\t\"MaxDarkTime\":\"20\",\r\n\t\t\t\t\"RefreshInterval\":\"5\"\r\n\t\t\t\t}";
			}
			else if(serverName == "VM-Revit-2025")
			{
				serverSettingsJSON = "{\r\n\t\t\t\t\"ServerName\":\""+$"{serverName}"+"\",\r\n\t\t\t\t\"TabName\":\"Server One\",\r\n\t\t\t\t\"ServerType\":\"Revit\",\r\n\t\t\t\t\"QueueName\":\"C:\\\\Temp\\\\Queue\",\r\n\t\t\t\t\"SessionCount\":\"2\",\r\n\t\t\t\t\"StartUpArg\":\"C:\\\\Program Files\\\\Autodesk\\\\Revit 2025\\\\Samples\\\\rac_basic_sample_family.rfa\",\r\n\t\t\t\t\"ExecFile\":\"C:\\\\Program Files\\\\Autodesk\\\\Revit 2025\\\\Revit.exe\",\r\n\t\t\t\t\"MaxFailedJobs\":\"3\",\r\n\t\t\t\t\"StartupTime\":\"10\",\r\n\t\t\t\t\"MaxDarkTime\":\"20\",\r\n\t\t\t\t\"RefreshInterval\":\"5\"\r\n\t\t\t\t}";
			}
			else
			{
				serverSettingsJSON = "{\r\n\t\t\t\t\"ServerName\":\"" + $"{serverName}" + "\",\r\n\t\t\t\t\"ServerType\":\"Autocad\",\r\n\t\t\t\t\"QueueName\":\"\",\r\n\t\t\t\t\"SessionCount\":\"1\",\r\n\t\t\t\t\"StartUpArg\":\"\",\r\n\t\t\t\t\"ExecFile\":\"\",\r\n\t\t\t\t\"MaxFailedJobs\":\"\",\r\n\t\t\t\t\"StartupTime\":\"\",\r\n\t\t\t\t\"MaxDarkTime\":\"\",\r\n\t\t\t\t\"RefreshInterval\":\"\"\r\n\t\t\t\t}";
			}

		return serverSettingsJSON;
		}

		/// <summary>
		/// Returns null instead of throwing when the index is out of range, for example an empty
		/// list or a stale index after a removal.
		/// </summary>
		private ServerSettings? GetSelectedServer()
		{
			if (selectedTab < 0 || selectedTab >= serverList.Count)
				return null;
			return serverList[selectedTab];
        }
	}
}
