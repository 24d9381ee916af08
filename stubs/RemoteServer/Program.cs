// Stand-in for the remote service that every server runs at http://{server}:9000/api/. The real
// one drives the CAD sessions on its machine; this one keeps its settings, its started state and
// its sessions in memory, and answers what the client's Activity and Settings pages send, in the
// same JSON shapes. Start one per server, e.g. --urls http://localhost:9000.
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
// The client reads the property names as they are written, not camel-cased.
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

var address = (app.Configuration["urls"] ?? "http://localhost:9000").Split(';')[0];
var server = new RemoteServer(new Uri(address).Host);

app.MapGet("/api/Setting", () => server.Settings);
app.MapPost("/api/Setting", (ServerSettingsForAPI settings) => server.Settings = settings);
app.MapGet("/api/Server/Status", () => server.Started ? "true" : "false");
app.MapPost("/api/Server/Start", () => server.Start());
app.MapPost("/api/Server/Stop", () => server.Stop());
app.MapPost("/api/Server/Restart", () => { server.Stop(); server.Start(); });
app.MapGet("/api/Session", () => server.GetSessions());
app.MapPost("/api/Session/Terminate", (TerminateRequest request) => server.Terminate(request.ProcessId) ? Results.Ok() : Results.NotFound());

app.Run();

class RemoteServer
{
	private readonly object gate = new();
	private readonly List<Session> sessions = new();
	// Each stand-in is its own process, so ids drawn from its process id stay apart from another's.
	private int nextProcessId = Environment.ProcessId * 100;

	public RemoteServer(string serverName)
	{
		Settings = new ServerSettingsForAPI { ServerName = serverName, ServerType = "AutoCAD", SessionCount = "1" };
	}

	public ServerSettingsForAPI Settings { get; set; }

	public bool Started { get; private set; }

	/// <summary>
	/// Opens SessionCount sessions when none is open.
	/// </summary>
	public void Start()
	{
		lock (gate)
		{
			Started = true;
			if (sessions.Count > 0)
				return;
			int.TryParse(Settings.SessionCount, out var count);
			for (var i = 0; i < count; i++)
				sessions.Add(new Session { ProcessId = ++nextProcessId, ProcessName = Settings.ServerType, Opened = DateTime.Now });
		}
	}

	public void Stop()
	{
		lock (gate)
		{
			Started = false;
			sessions.Clear();
		}
	}

	public List<Session> GetSessions()
	{
		lock (gate)
		{
			foreach (var session in sessions)
				session.TimeRunning = (DateTime.Now - session.Opened).ToString(@"hh\:mm\:ss");
			return sessions.ToList();
		}
	}

	public bool Terminate(string processId)
	{
		lock (gate)
			return sessions.RemoveAll(session => session.ProcessId.ToString() == processId) > 0;
	}
}

class Session
{
	public int ProcessId { get; set; }
	public string ProcessName { get; set; } = "";
	public float CpuUsage { get; set; }
	public string Status { get; set; } = "Waiting";
	public string MainWindowTitle { get; set; } = "";
	public string TimeRunning { get; set; } = "";

	[JsonIgnore]
	public DateTime Opened { get; set; }
}

class ServerSettingsForAPI
{
	public string ServerName { get; set; } = "";
	public string ServerType { get; set; } = "";
	public string QueueName { get; set; } = "";
	public string SessionCount { get; set; } = "";
	public string StartUpArg { get; set; } = "";
	public string ExecFile { get; set; } = "";
	public string MaxFailedJobs { get; set; } = "";
	public string StartupTime { get; set; } = "";
	public string RestartTime { get; set; } = "";
	public string MaxDarkTime { get; set; } = "";
	public string RefreshInterval { get; set; } = "";
}

record TerminateRequest(string ProcessId);
