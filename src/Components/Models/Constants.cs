/*
 * Holds the settings-file location, a fixed set of user-facing message strings, and three helpers
 * that build server action messages from an action word. The settings directory is read once from
 * an environment variable and falls back to a fixed path. AppConfig combines it with SettingsFile
 * to find the JSON file it reads and rewrites. Each helper lower-cases the action before inserting
 * it, so callers can pass the capitalised action name. The success helper special-cases Stop to
 * avoid the plain "ed" suffix.
 */
namespace MivaRel.Components.Models
{
    internal class Constants
    {
        //Constants
        public readonly static string SettingsDirectory = Environment.GetEnvironmentVariable("LSRM_SETTINGS_DIRECTORY") ?? "C:\\EvteRen\\LotSpec Remote Client\\";
        public const string SettingsFile = "appsettings.json";
        /// <summary>
        /// GetServerSuccessMessage compares against this value with ordinary string equality, so
        /// only the exact casing "Stop" takes the special branch.
        /// </summary>
        public const string Stop = "Stop";

        public const string ServerNotIdentified = "The current server could not be identified.";
        public const string ServerNotLoaded = "The current server does not have setting information to save.";

        public const string ManageSettingsDesc = "Begin by choosing the number of servers you wish to configure.More servers can handle more sessions.";
        public const string StartServerText = "View the current activity of the selected server";
        public const string StopServerText = "View the current activity of the selected server";
        public const string RestartServerText = "View the current activity of the selected server";
        public const string TerminateServerText = "View the current activity of the selected server";

        public const string ServerFailedToLoad = "Server settings failed to load...";
        public const string ServerSettingsUpdated = "Server settings successfully updated.";
        public const string ServerSettingsNotUpdated = "Server settings not updated: ";
        public const string ServerNotProvided = "Server not provided";
        /// <summary>
        /// Composite format string whose {0} placeholder must be filled, for example with
        /// string.Format and the server name, before it is shown.
        /// </summary>
        public const string RemoveServerValidation = "Are you sure you want to delete the server : {0}?";
        public const string ServerRemoved = "Server removed from client";
        public const string ServerRemoveCancelled = "Remove Server cancelled";
        /// <summary>
        /// Shown when a server does not respond, so it names the remote manager process that has to
        /// be running on that machine.
        /// </summary>
        public const string ServerConnectionError = "The remote server failed to respond.  Please check that Lotspec Remote Manager is running properly on the remote server."; // Message when a new server cannot be connected to

        public const string ServerExistsWarning = "Server already added to the list.";
        public const string ServerAdditionPrompt = "Please enter the name of the server you want to add.";
        public const string ServerAdded = "Server added to client";
        public const string SessionTerminated = "Session terminated successfully";
        public const string SessionTerminatedFailure = "Session failed to terminate";

        /// <summary>
        /// The warning states that the queue value must be identical on this client and on the
        /// remote server.
        /// </summary>
        public const string QueueChangeWarning = "Changing the queue folder will stop all processing on the selected server.  Please make sure to update the Queue setting on the Remote server also.  The value must match.";
        public const string StartupArgChangeWarning = "The startup argument is required for Revit and must be a valid Revit project on the server.  The value is ignored for AutoCAD and can be left blank.";
        public const string SessionSelectionTerminationWarning = "Please select a session to terminate";
		
		public const string AddServerButtonText = "Add a server running LotSpec Remote Manager";
        public const string RemoveServerButtonText = "Remove the current server from this client.  Remote will still run on the server.";
        public const string CancelButtonText = "Cancel current server changes and reload server data.";
        public const string SaveButtonText = "Save the current server changes to the remote server.";

        public const string DispatchQueueText = "Specify the folder for job processing";
        public const string StartupArgumentsText = "Include the startup arguments copied from the shortcut. The value is ignored for AutoCAD.";
        public const string ExecutableFileText = "Provide the full path to the executable file";
        public const string MaxFailedText = "Set the maximum number of allowed job failures before the job stops processing";
        public const string StartupTimeText = "Set the gap between launching each session";
        public const string MaxServerDarkText = "Specify the max idle time before marking as failed.  This is typically twice the length of your longest job.";
        public const string RefreshIntervalText = "Set the session health check interval.  Longer intervals reduce system load.";

		public const string StartButtonText = "Starts processing on the selected server if currently stopped";
		public const string StopButtonText = "Halts all processing on the selected server";
		public const string RestartButtonText = "Restart the selected server, may take some time";
		public const string TerminateButtonText = "Terminate the selected session";


		// Error messages for validations
		public const string ExecutableFileTextMissingRevitError = "The Executable File Path must include the platform name 'Revit'. Please ensure the path contains 'Revit' and try again.";
		public const string ExecutableFileTextMissingAutocadError = "The Executable File Path must include the platform name 'AutoCAD'. Please ensure the path contains 'AutoCAD' and try again.";
		public const string ExecutableFileTextMissingError = "The Executable File Path is required. Please provide the path and try again.";
		public const string MaxDarkTimeError = "The value for 'Max Server Dark Time' is invalid. Please enter a number greater than 0.";


		/// <summary>
		/// Lower-cases the whole action and appends it, for example "Restart" gives "Please select
		/// a server to restart". A null action throws a NullReferenceException from ToLower.
		/// </summary>
		public static string GetServerSelectionMessage(string action)
        {
            return $"Please select a server to {action.ToLower()}";
        }

        /// <summary>
        /// Builds the past tense by appending "ed" to the lower-cased action, for example "Start"
        /// gives "Server started successfully". Stop is handled separately because the suffix rule
        /// would give "stoped".
        /// </summary>
        public static string GetServerSuccessMessage(string action)
        {
            if (action == Stop)
            {
                return "Server stopped successfully";
            }
            return $"Server {action.ToLower()}ed successfully";
        }

        /// <summary>
        /// Same lower-casing as the other helpers, for example "Terminate" gives "Server failed to
        /// terminate".
        /// </summary>
        public static string GetServerFailureMessage(string action)
        {
            return $"Server failed to {action.ToLower()}";
        }
    }
}
