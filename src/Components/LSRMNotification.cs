/*
 * Hosts a RadzenNotification, which displays messages sent through the injected
 * NotificationService, and offers three helpers that post info, warning or error messages with a
 * fixed summary.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;

namespace MivaRel.Components;

public class LSRMNotification : ComponentBase
{
	[Inject]
	private NotificationService NotificationService { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<Radzen.Blazor.RadzenNotification>(0);
		__builder.CloseComponent();
	}

	public void ShowInfoNotification(string message)
	{
		// Duration is in milliseconds, so each message stays ten seconds; the three helpers differ
		// only in severity and summary.
		NotificationService.Notify(new NotificationMessage
		{
			Severity = NotificationSeverity.Info,
			Summary = "Information",
			Detail = message,
			Duration = 10000.0
		});
	}

	public void ShowWarningNotification(string message)
	{
		NotificationService.Notify(new NotificationMessage
		{
			Severity = NotificationSeverity.Warning,
			Summary = "Warning",
			Detail = message,
			Duration = 10000.0
		});
	}

	public void ShowErrorNotification(string message)
	{
		NotificationService.Notify(new NotificationMessage
		{
			Severity = NotificationSeverity.Error,
			Summary = "Error",
			Detail = message,
			Duration = 10000.0
		});
	}
}
