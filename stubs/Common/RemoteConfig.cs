// Stand-in for the remote-config service (no server): each module's settings are its described defaults,
// overridden by the flat JSON object {"key": number} in the file named by env var GAME_MODEL_FILE.
using System;
using System.Collections.Generic;
using System.IO;
using Common.Model;
using Newtonsoft.Json;

namespace Common.Managers
{
    public abstract class ModelModule
    {
        public Settings settings;

        public virtual void FillModelDescription(ModelDescription descriptions) { }
        public virtual void OnModelDownloaded() { }
    }

    public abstract class AbstractModelManager : Manager
    {
        protected abstract int modelVersion { get; }
        protected abstract List<ModelModule> ConstructModelModules();

        public override void Init()
        {
            string file = Environment.GetEnvironmentVariable("GAME_MODEL_FILE");
            Dictionary<string, float> model = !string.IsNullOrEmpty(file) && File.Exists(file)
                ? JsonConvert.DeserializeObject<Dictionary<string, float>>(File.ReadAllText(file))
                : new Dictionary<string, float>();
            List<ModelModule> modules = ConstructModelModules();
            foreach (ModelModule module in modules)
            {
                ModelDescription description = new ModelDescription();
                module.FillModelDescription(description);
                module.settings = new Settings();
                foreach (KeyValuePair<string, float> entry in description.defaults)
                    module.settings.SetFloat(entry.Key, model.TryGetValue(entry.Key, out float value) ? value : entry.Value);
            }
            foreach (ModelModule module in modules)
                module.OnModelDownloaded();
        }
    }

    public class ChatBotSettingsModule : ModelModule
    {
        const string key = "chatbot.web.enabled";

        public override void FillModelDescription(ModelDescription descriptions) { descriptions.AddDescription(key, 0); }

        public bool IsWebChatBotEnabled() => settings.GetFloat(key, 0) > 0;
    }

    public class TimeBasedRateUsReminderModule : ModelModule { } // not rebuilt
    public class SeeOtherGamesModule : ModelModule { } // not rebuilt
    public class AdsFreeModule : ModelModule { } // ad services are not rebuilt
    public class IOSAppURLModule : ModelModule { } // not rebuilt
    public class AdWaterfallOrdersModule : ModelModule { } // ad services are not rebuilt
    public class GlobalBannerModule : ModelModule { } // ad services are not rebuilt

    public class TapjoyPlacementsModule : ModelModule // ad services are not rebuilt
    {
        readonly string[] placements;

        public TapjoyPlacementsModule(string[] placements) { this.placements = placements; }
    }
}
