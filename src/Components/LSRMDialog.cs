/*
 * Renders a message with either a single OK button or Cancel and Continue, optionally with a text
 * box. It closes the surrounding Radzen dialog with a result whose type depends on ShowTextEntry:
 * a string when it is set, otherwise a bool. Callers open it through DialogService with these
 * parameters and read that result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using Radzen;

namespace MivaRel.Components;

public class LSRMDialog : ComponentBase
{
	[Parameter]
	public string Title { get; set; } = "";

	[Parameter]
	public string Message { get; set; } = "";

	[Parameter]
	public bool ShowTextEntry { get; set; }

	[Parameter]
	public bool ShowOKOnly { get; set; }

	public string TextEntry { get; set; } = "";

	[Inject]
	private DialogService DialogService { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenElement(0, "div");
		__builder.OpenElement(1, "p");
		__builder.AddContent(2, Message);
		__builder.CloseElement();
		if (ShowTextEntry)
		{
			// InputText needs Value, ValueChanged and ValueExpression together; the callback
			// writes each committed change back into TextEntry so the buttons read the current
			// text.
			__builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(3);
			__builder.AddComponentParameter(4, "Value", TextEntry);
			__builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TextEntry = value));
			__builder.AddComponentParameter(6, "ValueExpression", (Expression<Func<string>>)(() => TextEntry));
			__builder.CloseComponent();
		}
		__builder.OpenElement(7, "div");
		__builder.AddAttribute(8, "class", "lsrm-dialog-buttons-div");
		// OK reuses DoContinue, so it yields true, or the typed text when a text box is shown.
		if (ShowOKOnly)
		{
			__builder.OpenElement(9, "button");
			__builder.AddAttribute(10, "class", "lsrm-button");
			__builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DoContinue));
			__builder.AddContent(12, "OK");
			__builder.CloseElement();
		}
		else
		{
			__builder.OpenElement(13, "button");
			__builder.AddAttribute(14, "class", "lsrm-button");
			__builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DoCancel));
			__builder.AddContent(16, "Cancel");
			__builder.CloseElement();
			__builder.AddMarkupContent(17, "\r\n\t\t\t");
			__builder.OpenElement(18, "button");
			__builder.AddAttribute(19, "class", "lsrm-button");
			__builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DoContinue));
			__builder.AddContent(21, "Continue");
			__builder.CloseElement();
		}
		__builder.CloseElement();
		__builder.CloseElement();
		__builder.AddMarkupContent(22, "\r\n\r\n");
		__builder.AddMarkupContent(23, "<style>\r\n\t.lsrm-dialog-buttons-div {\r\n\t\tdisplay: flex;\r\n\t\tjustify-content: flex-end; /* Aligns content to the right */\r\n\t\tmargin: 10px; /* Adds 10px margin around the div */\r\n\t}\r\n</style>");
	}

	/// <summary>
	/// With a text box, Cancel clears TextEntry and closes with an empty string, so the caller sees
	/// the same result as Continue with nothing typed; without a text box it closes with false.
	/// </summary>
	private void DoCancel()
	{
		if (ShowTextEntry)
		{
			TextEntry = "";
			DialogService.Close(TextEntry);
		}
		else
		{
			DialogService.Close(false);
		}
	}

	/// <summary>
	/// Closes with the typed text when a text box is shown, otherwise with true.
	/// </summary>
	private void DoContinue()
	{
		if (ShowTextEntry)
		{
			DialogService.Close(TextEntry);
		}
		else
		{
			DialogService.Close(true);
		}
	}
}
