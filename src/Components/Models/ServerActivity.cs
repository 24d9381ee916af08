using System.ComponentModel.DataAnnotations;
using System.Text.Json.Nodes;

namespace MivaRel.Components.Models
{


	public class ServerActivity
	{
		[Required(ErrorMessage = "{0} is required.")]
		public string ServerName { get; set; } = "";               //Name of the server for which this activity belongs to

		public string ServerStatus { get; set; } = "";             //Current status of the server - Stopped, Started

		public DateTime TimeStamp { get; set; }                     //Value for most recent status update
		public bool isSelected { get; set; }                        //flag if the server is currently selected in the UI

		public List<SessionActivity> SessionList { get; set; }      //List of current server sessions with run status

		public string GetDummyServerActivity()
		{
			string? serverActivity = "";
			ServerStatus = "Unavailable";

			if (this.ServerName == "VM-Revit-2025")
			{
				this.ServerStatus = "Started";
				serverActivity = @"[
				{
					""DarkTime"": ""00:00:00"",
					""ProcessName"": ""Revit 23.1.10.4"",
					""ProcessId"": 26524,
					""CpuUsage"": 2.6068690299987791,
					""Status"": ""Waiting"",
					""MainWindowTitle"": "" "",
					""TimeRunning"": ""02:15:36""
				},
				{
					""DarkTime"": ""00:00:00"",
					""ProcessName"": ""Revit 23.1.10.4"",
					""ProcessId"": 26696,
					""CpuUsage"": 53.1033362865448,
					""Status"": ""Processing"",
					""MainWindowTitle"": "" Test Project 576 "",
					""TimeRunning"": ""02:15:39""
				},
				{
					""DarkTime"": ""00:00:00"",
					""ProcessName"": ""Revit 23.1.10.4"",
					""ProcessId"": 23496,
					""CpuUsage"": 99.1033362865448,
					""Status"": ""Busy"",
					""MainWindowTitle"": "" "",
					""TimeRunning"": ""02:15:39""
				}
			]";
			} 

			if (this.ServerName == "VM-ACAD-2025")
			{
				this.ServerStatus = "Stopped";
				serverActivity = @"[
				{
					""DarkTime"": ""00:00:00"",
					""ProcessName"": ""AutoCAD 25.1"",
					""ProcessId"": 16524,
					""CpuUsage"": 2.6068690299987791,
					""Status"": ""Waiting"",
					""MainWindowTitle"": "" "",
					""TimeRunning"": ""02:15:36""
				},
				{
					""DarkTime"": ""00:00:00"",
					""ProcessName"": ""AutoCAD 25.1"",
					""ProcessId"": 16696,
					""CpuUsage"": 3.1033362865448,
					""Status"": ""Waiting"",
					""MainWindowTitle"": "" "",
					""TimeRunning"": ""02:15:39""
				}
			]";
			}



			return serverActivity;
		} //GetDummyServerActivity

	} //class ServerActivity

	public class SessionActivity
    {
		public int ProcessId { get; set; }                          //Id assigned to session by Windows

		[Required(ErrorMessage = "{0} is required.")]
		public string ProcessName { get; set; } = "";              //Name of the session

		[Required(ErrorMessage = "{0} is required.")]
		public float CpuUsage { get; set; } = 0;                      //Value of the current Cpu use of the session - float

		[Required(ErrorMessage = "{0} is required.")]
		public string CpuUsageDisplay { get; set; } = "";          //Value of the current Cpu use of the session - string

		[Required(ErrorMessage = "{0} is required.")]
		public string Status { get; set; } = "";                   //Session status - "Waiting", "Processing"...

		[Required(ErrorMessage = "{0} is required.")]
		public string MainWindowTitle { get; set; } = "";          //Currently open document in the session

		[Required(ErrorMessage = "{0} is required.")]
		public string TimeRunning { get; set; } = "";              //Length of time session has been run

		[Required(ErrorMessage = "{0} is required.")]
		public string ServerName { get; set; } = "";

		public bool isSelected { get; set; }                       //flag to track (highlight) the session user has clicked in the UI

	}//class session activity
}
