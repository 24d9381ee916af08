/*
 * Renders a Router over this assembly's routable components. When a route matches, its Found
 * fragment renders a RouteView for the route data. That RouteView uses MainLayout as the default
 * layout for the page it shows.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using MivaRel.Components.Layout;

namespace MivaRel.Components;

/// <summary>
/// The web view's root component: routes to the pages of this assembly under MainLayout.
/// </summary>
public class Routes : ComponentBase
{
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<Router>(0);
		__builder.AddComponentParameter(1, "AppAssembly", typeof(Routes).Assembly);
		// The Found fragment writes into its own builder, viewBuilder. Its sequence numbers 3 to 5
		// count only within that fragment, so they do not clash with the outer ones.
		__builder.AddComponentParameter(2, "Found", (RenderFragment<RouteData>)(routeData => viewBuilder =>
		{
			viewBuilder.OpenComponent<RouteView>(3);
			viewBuilder.AddComponentParameter(4, "RouteData", routeData);
			viewBuilder.AddComponentParameter(5, "DefaultLayout", typeof(MainLayout));
			viewBuilder.CloseComponent();
		}));
		__builder.CloseComponent();
	}
}
