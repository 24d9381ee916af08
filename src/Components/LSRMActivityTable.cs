/*
 * Renders one block per server in serverList: a header with a checkbox, the server name and a
 * colored status badge, then a table of that server's sessions. Each session row has its own
 * checkbox, window title, CPU percentage and status badge. The checkboxes act as single-choice
 * groups, one for servers and one for sessions across every server. Each change handler writes the
 * choice into isSelected flags and the injected AppConfig. It then unticks the other boxes in the
 * browser through the setCheckboxState script this render also emits, because the inputs render no
 * checked attribute that a re-render could clear.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using MivaRel.Components.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace MivaRel.Components;

public class LSRMActivityTable : ComponentBase
{

	/// <summary>
	/// The integer in each builder call is a sequence number tied to its place in this method. The
	/// renderer diffs successive renders by these numbers, so each must stay fixed and unique to
	/// its position, even inside loops and branches.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		foreach (ServerActivity itemServer in serverList)
		{
			__builder.OpenElement(0, "div");
			__builder.AddAttribute(1, "class", "lsrm-activity-table");
			__builder.OpenElement(2, "div");
			__builder.AddAttribute(3, "class", "lsrm-activity-table-header");
			__builder.OpenElement(4, "span");
			__builder.AddAttribute(5, "class", "lsrm-server-header");
			__builder.OpenElement(6, "span");
			__builder.AddAttribute(7, "class", "lsrm-server-header-item");
			__builder.OpenElement(8, "input");
			__builder.AddAttribute(9, "type", "checkbox");
			// The server name doubles as the element id so the label below can target it and
			// setCheckboxState can find it; two servers with the same name would share one id.
			__builder.AddAttribute(10, "Id", itemServer.ServerName);
			// The lambda captures this iteration's item, so each checkbox reports the server it
			// was drawn for.
			__builder.AddAttribute<ChangeEventArgs>(11, "onchange", EventCallback.Factory.Create(this, (ChangeEventArgs e) => OnServerCheckboxChanged(e, itemServer)));
			__builder.CloseElement();
			__builder.AddMarkupContent(12, "\r\n\t\t\t\t\t");
			__builder.OpenElement(13, "label");
			__builder.AddAttribute(14, "for", itemServer.ServerName);
			__builder.AddContent(15, itemServer.ServerName);
			__builder.CloseElement();
			__builder.CloseElement();
			__builder.AddMarkupContent(16, "\r\n\t\t\t\t");
			__builder.OpenElement(17, "span");
			__builder.AddAttribute(18, "class", "lsrm-server-header-badge");
			// Badge style is chosen by exact, case-sensitive match: "Unavailable" gives Danger,
			// "Stopped" gives Warning, and any other text, including null or empty, falls to
			// Primary in the else branch.
			if (itemServer.ServerStatus == "Unavailable")
			{
				__builder.OpenComponent<Radzen.Blazor.RadzenBadge>(19);
				__builder.AddComponentParameter(20, "class", "lsrm-activity-badge");
				__builder.AddComponentParameter(21, "BadgeStyle", Radzen.BadgeStyle.Danger);
				__builder.AddComponentParameter(22, "IsPill", true);
				__builder.AddComponentParameter(23, "Text", itemServer.ServerStatus);
				__builder.CloseComponent();
			}
			else if (itemServer.ServerStatus == "Stopped")
			{
				__builder.OpenComponent<Radzen.Blazor.RadzenBadge>(24);
				__builder.AddComponentParameter(25, "class", "lsrm-activity-badge");
				__builder.AddComponentParameter(26, "BadgeStyle", Radzen.BadgeStyle.Warning);
				__builder.AddComponentParameter(27, "IsPill", true);
				__builder.AddComponentParameter(28, "Text", itemServer.ServerStatus);
				__builder.CloseComponent();
			}
			else
			{
				__builder.OpenComponent<Radzen.Blazor.RadzenBadge>(29);
				__builder.AddComponentParameter(30, "class", "lsrm-activity-badge");
				__builder.AddComponentParameter(31, "BadgeStyle", Radzen.BadgeStyle.Primary);
				__builder.AddComponentParameter(32, "IsPill", true);
				__builder.AddComponentParameter(33, "Text", itemServer.ServerStatus);
				__builder.CloseComponent();
			}
			__builder.CloseElement();
			__builder.CloseElement();
			__builder.CloseElement();
			__builder.AddMarkupContent(34, "\r\n\r\n\r\n\t\t");
			__builder.OpenElement(35, "table");
			__builder.AddAttribute(36, "class", "lsrm-activity-table-body");
			__builder.AddMarkupContent(37, "<thead><tr><th>Session</th>\r\n\t\t\t\t\t<th>Activity Window</th>\r\n\t\t\t\t\t<th>CPU</th>\r\n\t\t\t\t\t<th>Status</th></tr></thead>");
			// A null SessionList shows one placeholder row spanning the four columns; an empty but
			// non-null list takes the else branch and shows no body rows at all.
			if (itemServer.SessionList == null)
			{
				__builder.AddMarkupContent(38, "<tbody><tr><td colspan=\"4\">No sessions running on this server</td></tr></tbody>");
			}
			else
			{
				foreach (SessionActivity itemSession in itemServer.SessionList)
				{
					__builder.OpenElement(39, "tbody");
					__builder.OpenElement(40, "tr");
					__builder.OpenElement(41, "td");
					__builder.OpenElement(42, "input");
					__builder.AddAttribute(43, "type", "checkbox");
					// The process id is the element id, matching the value
					// OnSessionCheckboxChanged passes to setCheckboxState when it unticks other
					// sessions.
					__builder.AddAttribute(44, "Id", itemSession.ProcessId);
					__builder.AddAttribute<ChangeEventArgs>(45, "onchange", EventCallback.Factory.Create(this, (ChangeEventArgs e) => OnSessionCheckboxChanged(e, itemSession)));
					__builder.CloseElement();
					__builder.AddMarkupContent(46, "\r\n\t\t\t\t\t\t\t\t");
					__builder.OpenElement(47, "label");
					__builder.AddAttribute(48, "for", itemSession.ProcessId);
					__builder.AddContent(49, itemSession.ProcessName);
					__builder.CloseElement();
					__builder.CloseElement();
					__builder.AddMarkupContent(50, "\r\n\t\t\t\t\t\t\t");
					__builder.OpenElement(51, "td");
					__builder.AddContent(52, itemSession.MainWindowTitle);
					__builder.CloseElement();
					__builder.AddMarkupContent(53, "\r\n\t\t\t\t\t\t\t");
					__builder.OpenElement(54, "td");
					// Format "0" rounds to a whole number, so a usage of 12.6 shows as 13, and the
					// markup that follows appends the percent sign.
					__builder.AddContent(55, itemSession.CpuUsage.ToString("0"));
					__builder.AddMarkupContent(56, "%\r\n\t\t\t\t\t\t\t");
					__builder.CloseElement();
					__builder.AddMarkupContent(57, "\r\n\t\t\t\t\t\t\t");
					__builder.OpenElement(58, "td");
					// Only the exact text "Processing" gets the Primary badge; every other status
					// gets a dark Secondary badge.
					if (itemSession.Status == "Processing")
					{
						__builder.OpenComponent<Radzen.Blazor.RadzenBadge>(59);
						__builder.AddComponentParameter(60, "class", "lsrm-activity-badge");
						__builder.AddComponentParameter(61, "BadgeStyle", Radzen.BadgeStyle.Primary);
						__builder.AddComponentParameter(62, "IsPill", true);
						__builder.AddComponentParameter(63, "Text", itemSession.Status);
						__builder.CloseComponent();
					}
					else
					{
						__builder.OpenComponent<Radzen.Blazor.RadzenBadge>(64);
						__builder.AddComponentParameter(65, "class", "lsrm-activity-badge");
						__builder.AddComponentParameter(66, "BadgeStyle", Radzen.BadgeStyle.Secondary);
						__builder.AddComponentParameter(67, "Shade", Radzen.Shade.Dark);
						__builder.AddComponentParameter(68, "IsPill", true);
						__builder.AddComponentParameter(69, "Text", itemSession.Status);
						__builder.CloseComponent();
					}
					__builder.CloseElement();
					__builder.CloseElement();
					__builder.CloseElement();
				}
			}
			__builder.CloseElement();
			__builder.CloseElement();
		}
		// Styles are emitted once after all server blocks, so they appear even when serverList is
		// empty.
		__builder.AddMarkupContent(70, "<style>\r\n\t.lsrm-server-header {\r\n\t\tdisplay: flex;\r\n\t\twidth: 100%;\r\n\t}\r\n\r\n\t.lsrm-server-header-item {\r\n\t\ttext-align: left;\r\n\t\tflex: 0 0 80%;\r\n\t}\r\n\r\n\t.lsrm-server-header-badge {\r\n\t\ttext-align: center;\r\n\t\tflex: 0 0 20%;\r\n\t}\r\n\r\n\t.lsrm-activity-header-table {\r\n\t\tbackground-color: #ffffff;\r\n\t\tpadding: 10px;\r\n\t}\r\n\r\n\t.lsrm-activity-header-button {\r\n\t\tdisplay: flex;\r\n\t\talign-items: center; /* Vertically centers the items */\r\n\t\tjustify-content: center; /* Horizontally centers the items */\r\n\t\tpadding: 5px;\r\n\t\tfont-size: 16px;\r\n\t\tfont-weight: 500;\r\n\t}\r\n\r\n\t.lsrm-activity-badge {\r\n\t\twidth: 100px;\r\n\t}\r\n\r\n\t.lsrm-activity-table {\r\n\t\twidth: 100%;\r\n\t\tbackground-color: #ffffff;\r\n\t\tpadding: 10px;\r\n\t}\r\n\r\n\t.lsrm-activity-table-header {\r\n\t\twidth: 100%;\r\n\t\tpadding-top: 10px;\r\n\t\tpadding-bottom: 10px;\r\n\t\tpadding-left: 16px;\r\n\t\tpadding-right: 8px;\r\n\t\tbox-sizing: border-box;\r\n\t\tbackground-color: #ddd;\r\n\t\t/*font-family: Helvetica Neue, helvetica, sans-serif;*/\r\n\t\tfont-size: 16px;\r\n\t\tfont-weight: 700;\r\n\t\tline-height: 1.33;\r\n\t}\r\n\r\n\t.lsrm-activity-table-body {\r\n\t\twidth: 100%;\r\n\t\tbackground-color: #ffffff;\r\n\t\tpadding: 10px;\r\n\t\tborder: 1px solid #ccc;\r\n\t}\r\n\r\n\t\t.lsrm-activity-table-body tr {\r\n\t\t\tborder: 1px solid #ccc;\r\n\t\t}\r\n\r\n\t\t.lsrm-activity-table-body th, .lsrm-activity-table-body td {\r\n\t\t\tpadding: 5px;\r\n\t\t\ttext-align: left;\r\n\t\t}\r\n\r\n\t\t\t.lsrm-activity-table-bodyth:nth-child(1), .lsrm-activity-table-body td:nth-child(1) {\r\n\t\t\t\twidth: 35%;\r\n\t\t\t\ttext-align: left;\r\n\t\t\t}\r\n\r\n\t\t\t.lsrm-activity-table-body th:nth-child(2), .lsrm-activity-table-body td:nth-child(2) {\r\n\t\t\t\twidth: 35%;\r\n\t\t\t\ttext-align: left;\r\n\t\t\t}\r\n\r\n\t\t\t.lsrm-activity-table-body th:nth-child(3), .lsrm-activity-table-body td:nth-child(3) {\r\n\t\t\t\twidth: 10%;\r\n\t\t\t\ttext-align: right;\r\n\t\t\t}\r\n\r\n\t\t\t.lsrm-activity-table-body th:nth-child(4), .lsrm-activity-table-body td:nth-child(4) {\r\n\t\t\t\twidth: 20%;\r\n\t\t\t\ttext-align: center;\r\n\t\t\t\tpadding-left: 10px;\r\n\t\t\t}\r\n</style>\r\n\r\n");
		// Defines setCheckboxState, which both change handlers call through JS interop; it looks
		// the box up by id and sets its checked state directly.
		__builder.AddMarkupContent(71, "<script>\r\n\tfunction setCheckboxState(checkboxId, isChecked) {\r\n\t\tdocument.getElementById(checkboxId).checked = isChecked;\r\n\t}\r\n</script>");
	}

	/// <summary>
	/// Defaults to an empty list, so a parent that omits the parameter gets no server blocks rather
	/// than a failure in the render loop.
	/// </summary>
	[Parameter]
	public List<ServerActivity> serverList { get; set; } = new List<ServerActivity>();

	/// <summary>
	/// Receives the chosen server name and session id; it must be registered with dependency
	/// injection for this component to be created.
	/// </summary>
	[Inject]
	private AppConfig appConfig { get; set; }

	[Inject]
	private IJSRuntime JS { get; set; }

	/// <summary>
	/// Makes the server checkboxes act as a single choice. Example: with servers A, B and C,
	/// ticking B sets B.isSelected and sets SelectedServer to "B", then unticks A and C in the
	/// browser and clears their flags. Unticking B leaves all three cleared and SelectedServer
	/// empty.
	/// </summary>
	private async Task OnServerCheckboxChanged(ChangeEventArgs e, ServerActivity item)
	{
		try
		{
			foreach (ServerActivity itemServer in serverList)
			{
				if (itemServer.ServerName == item.ServerName)
				{
					// For a checkbox onchange, e.Value carries the state as a bool; the cast
					// throws for anything else, and the catch below logs it.
					itemServer.isSelected = (bool)e.Value;
					if (itemServer.isSelected)
					{
						appConfig.SelectedServer = itemServer.ServerName;
					}
					else
					{
						appConfig.SelectedServer = string.Empty;
					}
				}
				else
				{
					// The browser call comes before the flag is cleared, and each call is awaited
					// in turn. If one fails, the loop stops there, earlier servers keep their
					// updated state and StateHasChanged is skipped.
					await JS.InvokeVoidAsync("setCheckboxState", itemServer.ServerName, false);
					itemServer.isSelected = false;
				}
			}
			StateHasChanged();
		}
		catch (Exception ex)
		{
			// Failures go to the console and the logger and are not rethrown, so the event handler
			// completes without showing the error in the UI.
			Console.WriteLine(ex.Message);
			LotSpec.Logging.LogService._logger.LogError("OnServerCheckboxChanged", ex);
		}
	}

	/// <summary>
	/// Works like the server handler but over the sessions of every server, matched by ProcessId.
	/// Ticking a session therefore also unticks sessions on other servers, and SelectedSession
	/// holds the process id as text, or empty when the ticked box is cleared.
	/// </summary>
	private async Task OnSessionCheckboxChanged(ChangeEventArgs e, SessionActivity item)
	{
		try
		{
			foreach (ServerActivity itemServer in serverList)
			{
				// Servers with a null SessionList have no session checkboxes to reset, and
				// iterating null would throw.
				if (itemServer.SessionList == null)
				{
					continue;
				}
				foreach (SessionActivity itemSession in itemServer.SessionList)
				{
					if (itemSession.ProcessId == item.ProcessId)
					{
						itemSession.isSelected = (bool)e.Value;
						if (itemSession.isSelected)
						{
							appConfig.SelectedSession = itemSession.ProcessId.ToString();
						}
						else
						{
							appConfig.SelectedSession = string.Empty;
						}
					}
					else
					{
						await JS.InvokeVoidAsync("setCheckboxState", itemSession.ProcessId, false);
						itemSession.isSelected = false;
					}
				}
			}
			StateHasChanged();
		}
		catch (Exception ex)
		{
			Console.WriteLine(ex.Message);
			LotSpec.Logging.LogService._logger.LogError("OnSessionCheckboxChanged", ex);
		}
	}

	/// <summary>
	/// When the two handlers are the only writers of isSelected, at most one session is selected
	/// and this returns it. With none selected, the result is a newly constructed SessionActivity,
	/// never null.
	/// </summary>
	private SessionActivity GetSelectedSession()
	{
		SessionActivity result = new SessionActivity();
		try
		{
			foreach (ServerActivity itemServer in serverList)
			{
				if (itemServer.SessionList == null)
				{
					continue;
				}
				foreach (SessionActivity itemSession in itemServer.SessionList)
				{
					if (itemSession.isSelected)
					{
						result = itemSession;
						break;
					}
				}
			}
		}
		catch (Exception e)
		{
			Console.WriteLine(e.Message);
			LotSpec.Logging.LogService._logger.LogError("GetSelectedSession", e);
		}
		return result;
	}
}
