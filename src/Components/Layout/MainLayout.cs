using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace MivaRel.Components.Layout;

/// <summary>
/// Every page shows below the header. The dialog outlet has to be on the page for
/// DialogService.OpenAsync to show its dialog and return.
/// </summary>
public class MainLayout : LayoutComponentBase
{
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<LSRMHeader>(0);
		__builder.CloseComponent();
		__builder.OpenComponent<Radzen.Blazor.RadzenDialog>(1);
		__builder.CloseComponent();
		__builder.OpenElement(2, "div");
		__builder.AddAttribute(3, "class", "lsrm-layout-body");
		__builder.AddContent(4, Body);
		__builder.CloseElement();
		__builder.AddMarkupContent(5, "<style>\r\n\t.lsrm-layout-body {\r\n\t\tpadding: 20px;\r\n\t}\r\n</style>");
	}
}
