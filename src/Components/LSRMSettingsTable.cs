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

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenElement(0, "table");
		__builder.AddAttribute(1, "class", "lsrm-settings-table");
		__builder.OpenElement(2, "tbody");

		AddDropDownRow(__builder, 3, "Server Type", serverTypes, "Id", data.ServerTypeId, value => data.ServerTypeId = value);
		AddDropDownRow(__builder, 4, "Session Count", sessionCounts, "Count", data.SessionCountId, value => data.SessionCountId = value);
		AddTextRow(__builder, 5, "Dispatch Queue", Constants.DispatchQueueText, data.QueueName, value => data.QueueName = value, Constants.QueueChangeWarning);
		AddTextRow(__builder, 6, "Startup Arguments", Constants.StartupArgumentsText, data.StartUpArg, value => data.StartUpArg = value, Constants.StartupArgChangeWarning);
		AddTextRow(__builder, 7, "Executable File", Constants.ExecutableFileText, data.ExecFile, value => data.ExecFile = value, null);
		AddTextRow(__builder, 8, "Max Failed Jobs", Constants.MaxFailedText, data.MaxFailedJobs, value => data.MaxFailedJobs = value, null);
		AddTextRow(__builder, 9, "Startup Time", Constants.StartupTimeText, data.StartupTime, value => data.StartupTime = value, null);
		AddTextRow(__builder, 10, "Max Server Dark Time", Constants.MaxServerDarkText, data.MaxDarkTime, value => data.MaxDarkTime = value, null);
		AddTextRow(__builder, 11, "Refresh Interval", Constants.RefreshIntervalText, data.RefreshInterval, value => data.RefreshInterval = value, null);

		__builder.CloseElement();
		__builder.CloseElement();
		__builder.AddMarkupContent(12, "\r\n\r\n");
		__builder.AddMarkupContent(13, "<style>\r\n\t.lsrm-settings-table {\r\n\t\twidth: 100%;\r\n\t\tbackground-color: #ffffff;\r\n\t\tpadding: 10px;\r\n\t}\r\n\r\n\t.lsrm-settings-table td {\r\n\t\tpadding: 5px;\r\n\t}\r\n\r\n\t.lsrm-settings-table td:nth-child(1) {\r\n\t\twidth: 30%;\r\n\t\tfont-weight: 500;\r\n\t}\r\n\r\n\t.lsrm-settings-table .rz-textbox, .lsrm-settings-table .rz-dropdown {\r\n\t\twidth: 100%;\r\n\t}\r\n</style>");
	}

	/// <summary>
	/// A label and a drop-down over items whose valueProperty is bound to one setting. Each row is
	/// a region at sequence, so the rows share the sequence numbers inside it without clashing.
	/// </summary>
	private void AddDropDownRow(RenderTreeBuilder __builder, int sequence, string label, object items, string valueProperty, int value, Action<int> setValue)
	{
		__builder.OpenRegion(sequence);
		__builder.OpenElement(0, "tr");
		__builder.OpenElement(1, "td");
		__builder.AddContent(2, label);
		__builder.CloseElement();
		__builder.OpenElement(3, "td");
		__builder.OpenComponent<RadzenDropDown<int>>(4);
		__builder.AddComponentParameter(5, "Data", items);
		__builder.AddComponentParameter(6, "TextProperty", "Text");
		__builder.AddComponentParameter(7, "ValueProperty", valueProperty);
		__builder.AddComponentParameter(8, "Value", value);
		__builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<int>(this, setValue));
		__builder.CloseComponent();
		__builder.CloseElement();
		__builder.CloseElement();
		__builder.CloseRegion();
	}

	/// <summary>
	/// A label, a text box bound to one setting, and the setting's text as the row's title. With a
	/// changeWarning, every change opens an OK-only dialog with it. The row is a region at sequence,
	/// as in AddDropDownRow.
	/// </summary>
	private void AddTextRow(RenderTreeBuilder __builder, int sequence, string label, string title, string value, Action<string> setValue, string changeWarning)
	{
		__builder.OpenRegion(sequence);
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
		__builder.CloseRegion();
	}
}
