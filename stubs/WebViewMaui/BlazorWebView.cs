// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui, which the package registry does not
// serve and which needs a native web view that this machine does not have. It holds only what the
// app calls: BlazorWebView, RootComponent and AddMauiBlazorWebView. The real work is handed on to
// Microsoft.AspNetCore.Components.WebView: a WebViewManager runs on the MAUI app's services, and a
// browser on loopback shows its page in place of the native view. Every request is answered
// through the manager, and the web view's messages travel over one WebSocket a page.
using System.Collections.ObjectModel;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui", "Microsoft.AspNetCore.Components.WebView.Maui")]

namespace Microsoft.AspNetCore.Components.WebView.Maui
{
	public class RootComponent
	{
		public string Selector { get; set; } = "";

		public Type ComponentType { get; set; }
	}

	public class BlazorWebView : View
	{
		private const string SocketPath = "/_webview";

		// Stands in for the native view's messaging: window.external carries the web view's
		// messages over the socket, and Blazor starts once the page has loaded.
		private const string Bridge =
			"<script>\n" +
			"\t(function () {\n" +
			"\t\tvar socket = new WebSocket(location.origin.replace(/^http/, 'ws') + '" + SocketPath + "'), waiting = [], receivers = [];\n" +
			"\t\tsocket.onopen = function () { waiting.forEach(function (m) { socket.send(m); }); waiting = null; };\n" +
			"\t\tsocket.onmessage = function (e) { receivers.forEach(function (r) { r(e.data); }); };\n" +
			"\t\twindow.external = {\n" +
			"\t\t\tsendMessage: function (m) { if (waiting) { waiting.push(m); } else { socket.send(m); } },\n" +
			"\t\t\treceiveMessage: function (r) { receivers.push(r); }\n" +
			"\t\t};\n" +
			"\t\tdocument.addEventListener('DOMContentLoaded', function () { Blazor.start(); });\n" +
			"\t})();\n" +
			"</script>\n";

		private const string WebViewScript = "<script src=\"_framework/blazor.webview.js\"";

		public string HostPage { get; set; } = "";

		public string StartPath { get; set; } = "/";

		public ObservableCollection<RootComponent> RootComponents { get; } = new();

		/// <summary>
		/// Serves the host page at the address and prints where its StartPath opens. Runs until the
		/// process is stopped.
		/// </summary>
		public async Task RunAsync(IServiceProvider services, string address)
		{
			var appBaseUri = new Uri(address);
			var contentRoot = Path.Combine(AppContext.BaseDirectory, Path.GetDirectoryName(HostPage) ?? "");
			var fileProvider = new PhysicalFileProvider(contentRoot);
			var hostPage = Path.GetFileName(HostPage);
			var content = new LoopbackWebViewManager(services, appBaseUri, fileProvider, hostPage, null);

			var builder = WebApplication.CreateSlimBuilder();
			builder.WebHost.UseUrls(address);
			builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
			var web = builder.Build();
			web.UseWebSockets();
			web.Run(async context =>
			{
				if (context.WebSockets.IsWebSocketRequest && context.Request.Path == SocketPath)
				{
					var socket = await context.WebSockets.AcceptWebSocketAsync();
					await using var page = new LoopbackWebViewManager(services, appBaseUri, fileProvider, hostPage, socket);
					await page.RunPageAsync(RootComponents);
					return;
				}
				await ServeContentAsync(content, new Uri(appBaseUri, context.Request.Path + context.Request.QueryString), context.Response);
			});
			await web.StartAsync();
			Console.WriteLine("Open " + new Uri(appBaseUri, StartPath) + " in a browser");
			await web.WaitForShutdownAsync();
		}

		private static async Task ServeContentAsync(LoopbackWebViewManager manager, Uri uri, HttpResponse response)
		{
			if (!manager.TryGetContent(uri.AbsoluteUri, out var statusCode, out var body, out var headers))
			{
				response.StatusCode = 404;
				return;
			}
			response.StatusCode = statusCode;
			foreach (var header in headers.Where(h => h.Key != "Content-Length"))
			{
				response.Headers[header.Key] = header.Value;
			}
			using (body)
			{
				if (response.ContentType?.StartsWith("text/html") != true)
				{
					await body.CopyToAsync(response.Body);
					return;
				}
				var page = await new StreamReader(body).ReadToEndAsync();
				await response.WriteAsync(page.Replace(WebViewScript, Bridge + WebViewScript));
			}
		}

		private sealed class LoopbackWebViewManager : WebViewManager
		{
			private readonly Uri appBaseUri;
			private readonly WebSocket socket;
			private readonly Channel<string> outgoing = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });

			public LoopbackWebViewManager(IServiceProvider services, Uri appBaseUri, IFileProvider fileProvider, string hostPage, WebSocket socket)
				: base(services, Dispatcher.CreateDefault(), appBaseUri, fileProvider, new JSComponentConfigurationStore(), hostPage)
			{
				this.appBaseUri = appBaseUri;
				this.socket = socket;
			}

			public bool TryGetContent(string uri, out int statusCode, out Stream body, out IDictionary<string, string> headers)
			{
				return TryGetResponseContent(uri, true, out statusCode, out _, out body, out headers);
			}

			/// <summary>
			/// Adds the root components, then passes the page's messages to the manager until the
			/// socket closes.
			/// </summary>
			public async Task RunPageAsync(IEnumerable<RootComponent> rootComponents)
			{
				await Dispatcher.InvokeAsync(async () =>
				{
					foreach (var rootComponent in rootComponents)
					{
						await AddRootComponentAsync(rootComponent.ComponentType, rootComponent.Selector, ParameterView.Empty);
					}
				});
				var sending = SendQueuedAsync();
				var buffer = new byte[16 * 1024];
				var message = new MemoryStream();
				while (socket.State == WebSocketState.Open)
				{
					var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						break;
					}
					message.Write(buffer, 0, result.Count);
					if (result.EndOfMessage)
					{
						MessageReceived(appBaseUri, Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length));
						message.SetLength(0);
					}
				}
				outgoing.Writer.Complete();
				await sending;
			}

			protected override void NavigateCore(Uri absoluteUri)
			{
				// The browser navigates by itself; a loopback page has nothing to load here.
			}

			protected override void SendMessage(string message)
			{
				outgoing.Writer.TryWrite(message);
			}

			private async Task SendQueuedAsync()
			{
				await foreach (var message in outgoing.Reader.ReadAllAsync())
				{
					if (socket.State == WebSocketState.Open)
					{
						await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, CancellationToken.None);
					}
				}
			}
		}
	}
}

namespace Microsoft.Extensions.DependencyInjection
{
	public static class BlazorWebViewServiceCollectionExtensions
	{
		public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services)
		{
			return services.AddBlazorWebView();
		}
	}
}
