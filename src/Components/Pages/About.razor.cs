/*
 * Renders a static about page by building a Blazor render tree by hand: a fixed header markup
 * block, a version row, a links row and an inline style block. The version text comes from the
 * executing assembly, and the same value is put into the support mailto link, so both are
 * recomputed on every render. The config-file button gets its tooltip from a settings path
 * captured when the component is constructed, and clicking it starts notepad.exe on that path.
 */
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace MivaRel.Components.Pages
{
	/// <summary>
	/// Registers the component as a routable page at /About.
	/// </summary>
	[Route("/About")]
	public class About : ComponentBase
	{
		/// <summary>
		/// Injected with AddMarkupContent, so this HTML is inserted as-is and not encoded; the
		/// image source is relative to the page's base URL.
		/// </summary>
		private const string HeaderMarkup =
			"<div class=\"lsrm-about-header\"><div class=\"lsrm-about-image\"><img src=\"lsicon.png\" width=\"160px\" height=\"160px\"></div>\r\n\r\n" +
			"\t\t<div class=\"lsrm-about-Info\"><div class=\"lsrm-about-header\">\r\n" +
			"\t\t\t\tLotSpec Remote Manager\r\n" +
			"\t\t\t</div>\r\n\r\n" +
			"\t\t\t<div class=\"lsrm-about-body\">\r\n" +
			"\t\t\t\tLotSpec Remote Manager is another Windows desktop utility with settings designed to recognize potential session lockups or crashes and attempt to automatically restore sessions\r\n" +
			"\t\t\t\tto help mitigate the need for regular Remote PC oversight where ACA or Revit does eventually crash or a job is run that produces an impeding error.\r\n" +
			"\t\t\t</div></div></div>\r\n\r\n\t";

		private const string ReleaseNotesMarkup =
			"<span><a href=\"https://docs.vendor.example/lotspec/release-notes/\">Release Notes</a></span>\r\n\t\t";

		/// <summary>
		/// Emitted as the last frame of the tree. The lsrm-about-header selector appears twice, and
		/// where the two rules overlap the later one wins, so header text ends up 30px bold.
		/// </summary>
		private const string PageStyle =
			"<style>\r\n" +
			"\t.lsrm-page-div {\r\n\t\tmin-width: 500px;\r\n\t\talign-content: center;\r\n\t\tmargin-left: 50px;\r\n\t\tmargin-right: 50px;\r\n\t}\r\n\r\n" +
			"\t.lsrm-about-image {\r\n\r\n\t}\r\n\r\n" +
			"\t.lsrm-about-info {\r\n\t\talign-content: right;\r\n\t}\r\n\r\n" +
			"\t.lsrm-about-header {\r\n\t\tdisplay: flex;\r\n\t\talign-items: left;\r\n\t\tjustify-content: space-between;\r\n\t}\r\n\r\n" +
			"\t.lsrm-about-header {\r\n\t\tdisplay: flex;\r\n\t\tjustify-content: space-between;\r\n\t\tpadding: 10px; /* Optional: for visual reference */\r\n\t\tfont-size: 30px;\r\n\t\tfont-weight: bold;\r\n\t}\r\n\r\n" +
			"\t.lsrm-about-body {\r\n\t\tdisplay: flex;\r\n\t\tjustify-content: space-between;\r\n\t\tpadding: 10px; /* Optional: for visual reference */\r\n\t\tmargin-bottom: 20px;\r\n\t\tfont-size: 12px;\r\n\t\tfont-weight: normal;\r\n\t}\r\n\r\n" +
			"\t.lsrm-about-version {\r\n\t\tdisplay: flex;\r\n\t\tjustify-content: space-between;\r\n\t\talign-items: center;\r\n\t\tborder-top: 1px solid #ccc; /* Optional: for visual reference */\r\n\t\tpadding: 10px; /* Optional: for visual reference */\r\n\t\tmargin-bottom : 20px;\r\n\t}\r\n\r\n" +
			"\t.lsrm-about-links {\r\n\t\tdisplay: flex;\r\n\t\tjustify-content: space-between;\r\n\t\talign-items: center;\r\n\t\tborder-top: 1px solid #ccc; /* Optional: for visual reference */\r\n\t\tpadding: 10px; /* Optional: for visual reference */\r\n\t}\r\n" +
			"</style>";

		/// <summary>
		/// Sequence numbers are literal constants tied to source position so Blazor's diff can
		/// match frames between renders; new frames need their own unused numbers, not renumbering
		/// of existing ones.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "lsrm-page-div");
			builder.AddMarkupContent(2, HeaderMarkup);

			//Version section
			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "lsrm-about-version");
			builder.OpenElement(5, "span");
			builder.AddMarkupContent(6, "<b>Current Version  </b>");
			// AddContent HTML-encodes the string, unlike the markup calls around it.
			builder.AddContent(7, CurrentVersion);
			builder.CloseElement();
			builder.AddMarkupContent(8, "\r\n\t\t");
			builder.OpenElement(9, "span");
			builder.AddMarkupContent(10, "<b>Latest Version  </b>");
			builder.AddContent(11, CurrentVersion);
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(12, "\r\n\r\n\t");

			//Links section
			builder.OpenElement(13, "div");
			builder.AddAttribute(14, "class", "lsrm-about-links");
			builder.AddMarkupContent(15, ReleaseNotesMarkup);
			builder.OpenElement(16, "span");
			builder.OpenElement(17, "button");
			builder.AddAttribute(18, "title", ConfigLocation);
			// Binding through EventCallback.Factory with this as receiver makes Blazor re-render
			// the component after OpenConfigFile returns.
			builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenConfigFile));
			builder.AddContent(20, "Config File");
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(21, "\r\n\t\t");
			builder.OpenElement(22, "span");
			builder.OpenElement(23, "a");
			// Recomputed on each render, so the mail subject always carries the current version.
			builder.AddAttribute(24, "href", EmailSupportLink);
			builder.AddContent(25, "Email Support");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			// Closes the outer lsrm-page-div opened at sequence 0; the style block that follows is
			// a sibling, not a child.
			builder.CloseElement();
			builder.AddMarkupContent(26, "\r\n\r\n");
			builder.AddMarkupContent(27, PageStyle);
		}

		private string CurrentVersion
		{
			get
			{
				var version = Assembly.GetExecutingAssembly().GetName().Version;
				return version != null ? $"{version.Major}.{version.Minor}.{version.Build}" : "Unknown";
			}
		}

		private string EmailSupportLink
		{
			get
			{
				// Compute the mailto link dynamically
				return $"mailto:lotspec.support@vendor.example?subject=LotSpec Remote Manager v{CurrentVersion} Support Request";
			}
		}

		/// <summary>
		/// Set once per component instance by joining directory and file name with no separator, so
		/// the directory constant must end with a path separator for this to be a usable path.
		/// </summary>
		private string ConfigLocation = Models.Constants.SettingsDirectory + Models.Constants.SettingsFile;

		/// <summary>
		/// Starts notepad.exe on the machine running this process, with the settings path as its
		/// argument; Process.Start returns without waiting for the editor to close.
		/// </summary>
		private void OpenConfigFile()
		{
			// Path to the text file
			string filePath = @"" + ConfigLocation;

			// Open the file with the default text editor
			System.Diagnostics.Process.Start("notepad.exe", filePath);
		}
	}

}
