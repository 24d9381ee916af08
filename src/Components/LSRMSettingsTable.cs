using System.Collections.Generic;
using System.Linq;
using MivaRel.Components.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Radzen.Blazor;

namespace MivaRel.Components;

/// <summary>
/// The settings form of one server. It edits data in place, so Save and the validation on the
/// Settings page read the values as they were typed.
/// </summary>
public class LSRMSettingsTable : ComponentBase
{
	private static readonly List<ServerType> serverTypes = new List<ServerType>
	{
		new ServerType { Id = 1, Text = "AutoCAD" },
		new ServerType { Id = 2, Text = "Revit" }
	};

	private static readonly List<SessionCount> sessionCounts = Enumerable.Range(1, 10)
		.Select(count => new SessionCount { Count = count, Text = count.ToString() })
		.ToList();

	[Parameter]
	public ServerSettings data { get; set; }

	[Inject]
	private DialogService DialogService { get; set; }

	/// <summary>
	/// Each text row is built inside its own region, so the rows share the sequence numbers of
	/// AddTextRow without clashing.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenElement(0, "table");
		__builder.AddAttribute(1, "class", "lsrm-settings-table");
		__builder.OpenElement(2, "tbody");

		__builder.OpenElement(3, "tr");
		__builder.AddMarkupContent(4, "<td>Server Type</td>");
		__builder.OpenElement(5, "td");
		__builder.OpenComponent<RadzenDropDown<int>>(6);
		__builder.AddComponentParameter(7, "Data", serverTypes);
		__builder.AddComponentParameter(8, "TextProperty", "Text");
		__builder.AddComponentParameter(9, "ValueProperty", "Id");
		__builder.AddComponentParameter(10, "Value", data.ServerTypeId);
		__builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<int>(this, value => data.ServerTypeId = value));
		__builder.CloseComponent();
		__builder.CloseElement();
		__builder.CloseElement();

		__builder.OpenElement(12, "tr");
		__builder.AddMarkupContent(13, "<td>Session Count</td>");
		__builder.OpenElement(14, "td");
		__builder.OpenComponent<RadzenDropDown<int>>(15);
		__builder.AddComponentParameter(16, "Data", sessionCounts);
		__builder.AddComponentParameter(17, "TextProperty", "Text");
		__builder.AddComponentParameter(18, "ValueProperty", "Count");
		__builder.AddComponentParameter(19, "Value", data.SessionCountId);
		__builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<int>(this, value => data.SessionCountId = value));
		__builder.CloseComponent();
		__builder.CloseElement();
		__builder.CloseElement();

		__builder.OpenRegion(21);
		AddTextRow(__builder, "Dispatch Queue", Constants.DispatchQueueText, data.QueueName, value => data.QueueName = value, Constants.QueueChangeWarning);
		__builder.CloseRegion();
		__builder.OpenRegion(22);
		AddTextRow(__builder, "Startup Arguments", Constants.StartupArgumentsText, data.StartUpArg, value => data.StartUpArg = value, Constants.StartupArgChangeWarning);
		__builder.CloseRegion();
		__builder.OpenRegion(23);
		AddTextRow(__builder, "Executable File", Constants.ExecutableFileText, data.ExecFile, value => data.ExecFile = value, null);
		__builder.CloseRegion();
		__builder.OpenRegion(24);
		AddTextRow(__builder, "Max Failed Jobs", Constants.MaxFailedText, data.MaxFailedJobs, value => data.MaxFailedJobs = value, null);
		__builder.CloseRegion();
		__builder.OpenRegion(25);
		AddTextRow(__builder, "Startup Time", Constants.StartupTimeText, data.StartupTime, value => data.StartupTime = value, null);
		__builder.CloseRegion();
		__builder.OpenRegion(26);
		AddTextRow(__builder, "Max Server Dark Time", Constants.MaxServerDarkText, data.MaxDarkTime, value => data.MaxDarkTime = value, null);
		__builder.CloseRegion();
		__builder.OpenRegion(27);
		AddTextRow(__builder, "Refresh Interval", Constants.RefreshIntervalText, data.RefreshInterval, value => data.RefreshInterval = value, null);
		__builder.CloseRegion();

		__builder.CloseElement();
		__builder.CloseElement();
		__builder.AddMarkupContent(28, "\r\n\r\n");
		__builder.AddMarkupContent(29, "<style>\r\n\t.lsrm-settings-table {\r\n\t\twidth: 100%;\r\n\t\tbackground-color: #ffffff;\r\n\t\tpadding: 10px;\r\n\t}\r\n\r\n\t.lsrm-settings-table td {\r\n\t\tpadding: 5px;\r\n\t}\r\n\r\n\t.lsrm-settings-table td:nth-child(1) {\r\n\t\twidth: 30%;\r\n\t\tfont-weight: 500;\r\n\t}\r\n\r\n\t.lsrm-settings-table .rz-textbox, .lsrm-settings-table .rz-dropdown {\r\n\t\twidth: 100%;\r\n\t}\r\n</style>");
	}

	/// <summary>
	/// A label, a text box bound to one setting, and the setting's text as the row's title. With a
	/// changeWarning, every change opens an OK-only dialog with it.
	/// </summary>
	private void AddTextRow(RenderTreeBuilder __builder, string label, string title, string value, Action<string> setValue, string changeWarning)
	{
		__builder.OpenElement(0, "tr");
		__builder.AddAttribute(1, "title", title);
		__builder.OpenElement(2, "td");
		__builder.AddContent(3, label);
		__builder.CloseElement();
		__builder.OpenElement(4, "td");
		__builder.OpenComponent<RadzenTextBox>(5);
		__builder.AddComponentParameter(6, "Value", value);
		__builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, async newValue =>
		{
			setValue(newValue);
			if (changeWarning != null)
			{
				await DialogService.OpenAsync<LSRMDialog>("Warning", new Dictionary<string, object>() { { "Message", changeWarning }, { "ShowOKOnly", true } });
			}
		}));
		__builder.CloseComponent();
		__builder.CloseElement();
		__builder.CloseElement();
	}
}
