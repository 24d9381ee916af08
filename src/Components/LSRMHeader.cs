/*
 * Renders a fixed top bar with a logo image, a title and three navigation links to the Activity,
 * Settings and About pages, plus their styles. It has no parameters or state, so every render is
 * the same except for which link the router marks as current.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace MivaRel.Components;

public class LSRMHeader : ComponentBase
{
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenElement(0, "div");
		__builder.AddAttribute(1, "class", "lsrm-header");
		// The logo source has no leading slash, so the browser resolves it against the page's base
		// address.
		__builder.AddMarkupContent(2, "<img class=\"lsrm-header-img\" src=\"LotSpec.svg\" alt=\"Logo\">\r\n\t");
		__builder.AddMarkupContent(3, "<span class=\"lsrm-header-font\">LotSpec Remote Manager</span>\r\n\t");
		__builder.OpenElement(4, "span");
		__builder.AddAttribute(5, "class", "lsrm-header-nav");
		// NavLink adds the class "active" to its anchor when the current address matches its href;
		// the .nav-link.active rule below turns that into a bottom border.
		__builder.OpenComponent<NavLink>(6);
		__builder.AddComponentParameter(7, "class", "nav-link");
		__builder.AddComponentParameter(8, "href", "/Activity");
		// The link text is passed as ChildContent, a render fragment with its own builder, and its
		// sequence numbers must stay fixed per position like the outer ones.
		__builder.AddAttribute(9, "ChildContent", (RenderFragment)(linkBuilder =>
		{
			linkBuilder.AddMarkupContent(10, "\r\n\t\t\tHome\r\n\t\t");
		}));
		__builder.CloseComponent();
		__builder.AddMarkupContent(11, "\r\n\t\t");
		__builder.OpenComponent<NavLink>(12);
		__builder.AddComponentParameter(13, "class", "nav-link");
		__builder.AddComponentParameter(14, "href", "/Settings");
		__builder.AddAttribute(15, "ChildContent", (RenderFragment)(linkBuilder =>
		{
			linkBuilder.AddMarkupContent(16, "\r\n\t\t\tSettings\r\n\t\t");
		}));
		__builder.CloseComponent();
		__builder.AddMarkupContent(17, "\r\n\t\t");
		__builder.OpenComponent<NavLink>(18);
		__builder.AddComponentParameter(19, "class", "nav-link");
		__builder.AddComponentParameter(20, "href", "/About");
		__builder.AddAttribute(21, "ChildContent", (RenderFragment)(linkBuilder =>
		{
			linkBuilder.AddMarkupContent(22, "\r\n\t\t\tAbout\r\n\t\t");
		}));
		__builder.CloseComponent();
		__builder.CloseElement();
		__builder.CloseElement();
		__builder.AddMarkupContent(23, "\r\n\r\n");
		// These rules are global, not scoped to this component, so the .nav-link styles also apply
		// to any other element on the page that uses that class.
		__builder.AddMarkupContent(24, "<style>\r\n\t.a:hover {\r\n\t\ttext-decoration: none;\r\n\t}\r\n\r\n\t.lsrm-header {\r\n\t\tdisplay: flex;\r\n\t\talign-items: center; /* Centers vertically */\r\n\t\theight: 40px; /* Set a height for the container */\r\n\t\tmin-width: 700px;\r\n\t}\r\n\r\n\t.lsrm-header-img {\r\n\t\talign-items: center;\r\n\t\twidth:40px;\r\n\t\theight:40px;\r\n\t}\r\n\r\n\t.lsrm-header-font {\r\n\t\tfont-size: 20px;\r\n\t\tfont-weight: bold;\r\n\t\tdisplay: inline-block;\r\n\t\tmargin-right: 40px;\r\n\t\tmargin-left: 20px;\r\n\t}\r\n\r\n\t.lsrm-header-nav {\r\n\t\talign-items: center;\r\n\t\twhite-space: nowrap;\r\n\t}\r\n\r\n.nav-link {\r\n\t\tfont-size: 16px;\r\n\t\tdisplay: inline-block;\r\n\t\ttext-decoration: none;\r\n\t\tcolor: black;\r\n\t\tpadding-top: 18px;\r\n\t\tpadding-bottom:14px;\r\n\t\tpadding-left: 10px;\r\n\t\tpadding-right: 10px;\r\n\t}\r\n\r\n.nav-link.active {\r\n\t\tborder-bottom: 4px solid #2A4A6F;\r\n\t\ttext-decoration: none;\r\n}\r\n\r\n\t\t.nav-link:active {\r\n\t\t\ttext-decoration: none;\r\n\t\t}\r\n\r\n.nav-link:hover {\r\n\t\tborder-bottom: 4px solid #2A4A6F;\r\n\t\tbackground-color: #CAEAFF;\r\n\t\ttext-decoration: none;\r\n\t}\r\n</style>");
	}
}
