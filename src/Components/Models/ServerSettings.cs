/*
 * Models one server's settings in two forms. String fields hold what the remote API exchanges, and
 * integer ids hold the editable choices for server type and session count. FormatForDisplay
 * derives the ids from the strings. MapFromServerSettings writes the ids back into the strings and
 * then copies the matching properties into a ServerSettingsForAPI. The two calls must bracket any
 * edit of the ids: otherwise the strings sent out keep their old values. ServerType and
 * SessionCount are small id/text pairs for option lists.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.SymbolStore;
using MivaRel.Components.Models;
using Radzen;

namespace MivaRel.Components.Models
{
    public class ServerSettings
    {
        /// <summary>
        /// Backing field, so that setting ServerTypeId can also rewrite the ServerType string.
        /// </summary>
        private int _serverTypeId;

        [Required(ErrorMessage = "{0} is required.")]
        public bool isSelected { get; set; }

        [Required(ErrorMessage = "{0} is required.")]
        public string TabName { get; set; } = "";

		[Required(ErrorMessage = "{0} is required.")]
		public string ServerName { get; set; }="";

        [Required(ErrorMessage = "{0} is required.")]
        public string ServerType { get; set; } = "";

        [Required(ErrorMessage = "{0} is required.")]
        public string QueueName { get; set; } = "";

        [Required(ErrorMessage = "{0} is required.")]
        public string SessionCount { get; set; } = "";

        [Required(ErrorMessage = "{0} is required.")]
        public string StartUpArg { get; set; } = "";

        [Required(ErrorMessage = "{0} is required.")]
        public string ExecFile { get; set; } = "";

        [Required(ErrorMessage = "{0} is required.")]
        public string MaxFailedJobs { get; set; } = "";

        [Required(ErrorMessage = "{0} is required.")]
        public string StartupTime { get; set; } = "";

        [Required(ErrorMessage = "{0} is required.")]
        public string RestartTime { get; set; } = "";

        [Required(ErrorMessage = "{0} is required.")]
        public string MaxDarkTime { get; set; } = "";

        [Required(ErrorMessage = "{0} is required.")]
        public string RefreshInterval { get; set; } = "";

        public string HostIP { get; set; } = "";

        public int ServerTypeId
        {
            get => _serverTypeId;
            // Only 1 maps to "AutoCAD". Every other value, including the default 0, yields
            // "Revit".
            set
            {
                _serverTypeId = value;
                ServerType = value == 1 ? "AutoCAD" : "Revit";
            }
        }

        public int SessionCountId { get; set; }

        /// <summary>
        /// SessionCount "4" gives SessionCountId 4. An empty SessionCount makes Convert.ToInt32
        /// throw FormatException. ServerType is matched without regard to case, so "REVIT" gives id
        /// 2, and the setter then rewrites the string as "Revit". Any other text gives id 1 and
        /// becomes "AutoCAD".
        /// </summary>
        public void FormatForDisplay()
        {
            SessionCountId = Convert.ToInt32(SessionCount);
            ServerTypeId = ServerType.ToLower() == "revit" ? 2 : 1;
            RestartTime = RestartTime ?? "";
        }

        /// <summary>
        /// The empty-string default marks a server whose settings were never filled in, so a new
        /// instance reports false until ServerType is set.
        /// </summary>
        public bool ServerLoaded()
        {
            if (this.ServerType == "")
                return false;
            return true;
        }

        public ServerSettingsForAPI MapFromServerSettings()
        {
            
            // The id is the value that counts at this point, for example SessionCountId 3
            // overwrites SessionCount with "3".
            this.SessionCount = SessionCountId.ToString();
        
			// Repeats the ServerTypeId setter rule, so ServerType always agrees with the id before
			// mapping.
			this.ServerType = ServerTypeId == 1 ? "AutoCAD" : "Revit";
            this.RestartTime = RestartTime == null ? "" : RestartTime;

            //map to API version - must be exact property names and types
            var config = new AutoMapper.MapperConfiguration(cfg => cfg.CreateMap<ServerSettings, ServerSettingsForAPI>());
            var mapper = config.CreateMapper();
            // AutoMapper copies properties with matching names and types. isSelected, TabName,
            // HostIP and both ids have no counterpart in ServerSettingsForAPI, so they are left
            // out of the result. The configuration is rebuilt on every call.
            var serverApiData = mapper.Map<ServerSettingsForAPI>(this);
            
            return serverApiData;
		} //MapFromServerSettings

	} //class ServerSettings


    //Essentially a duplicate class of Server settings that does not include the display items
    public class ServerSettingsForAPI
    {
		[Required(ErrorMessage = "{0} is required.")]
		public string ServerName { get; set; } = "";

		[Required(ErrorMessage = "{0} is required.")]
		public string ServerType { get; set; } = "";

		[Required(ErrorMessage = "{0} is required.")]
		public string QueueName { get; set; } = "";

		[Required(ErrorMessage = "{0} is required.")]
		public string SessionCount { get; set; } = "";

		[Required(ErrorMessage = "{0} is required.")]
		public string StartUpArg { get; set; } = "";

		[Required(ErrorMessage = "{0} is required.")]
		public string ExecFile { get; set; } = "";

		[Required(ErrorMessage = "{0} is required.")]
		public string MaxFailedJobs { get; set; } = "";

		[Required(ErrorMessage = "{0} is required.")]
		public string StartupTime { get; set; } = "";

		[Required(ErrorMessage = "{0} is required.")]
		public string RestartTime { get; set; } = "";

		[Required(ErrorMessage = "{0} is required.")]
		public string MaxDarkTime { get; set; } = "";

		[Required(ErrorMessage = "{0} is required.")]
		public string RefreshInterval { get; set; } = "";
	} //class ServerSettingsForAPI

    /// <summary>
    /// Id/text pair for a server type option. The ids read by ServerTypeId are 1 for AutoCAD and
    /// any other value for Revit.
    /// </summary>
    public class ServerType
    {
        public int Id { get; set; }
        public string Text { get; set; } = "";
    }

    /// <summary>
    /// Pairs a numeric session count with its display text.
    /// </summary>
    public class SessionCount
    {
        public int Count { get; set; }
        public string Text { get; set; } = "";
    }
}
