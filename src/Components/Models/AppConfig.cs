using System.Text.Json;
using System.Text.Json.Nodes;

namespace MivaRel.Components.Models
{
    internal class AppConfig
    {
        public List<string> ServerList { get; set; }

        public int TimeoutCount { get; set; }

        public int RefreshSeconds { get; set; }

        public bool TestData { get; set; }

		public string SelectedServer { get; set; }
		public string SelectedSession { get; set; }

		public void Initialize()
		{
			SelectedServer = "";
			SelectedSession = "";
		}//Initialize

		public void SaveConfig()
		{
			// Path to your appsettings.json file
			var filePath = Path.Combine(Constants.SettingsDirectory, Constants.SettingsFile);

			// Read existing settings, if any exist
			JsonNode? existingSettings = null;
			if (File.Exists(filePath))
			{
				var existingJson = File.ReadAllText(filePath);
				existingSettings = JsonNode.Parse(existingJson);
			}

			// New App Settings to store
			var newAppConfig = JsonSerializer.SerializeToNode(this, new JsonSerializerOptions { WriteIndented = true });

			// Update only the AppConfig section
			if (existingSettings == null)
			{
				existingSettings = new JsonObject(); // Create new JSON if none exists
			}
			existingSettings["AppConfig"] = newAppConfig;

			// Save back to appsettings.json
			var updatedJson = JsonSerializer.Serialize(existingSettings, new JsonSerializerOptions { WriteIndented = true });
			File.WriteAllText(filePath, updatedJson);
		} //SaveConfig

	} //class AppConfig
} //namespace Models
