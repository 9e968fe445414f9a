using Newtonsoft.Json;
using System.Collections.Generic;

namespace ConfigModels.PTT
{
    /// <summary>
    /// Configuration of the button: its mode, its address, the nicknames of its paired devices
    /// and the actions it triggers.
    /// </summary>
    public class PTTParams
    {
        [JsonProperty("mode")]
        public Modes Mode { get; set; }

        [JsonProperty("mac")]
        public string Mac { get; set; }

        [JsonProperty("nicknames")]
        public List<string> Nicknames { get; set; }

        [JsonProperty("triggers")]
        public List<Trigger> Triggers { get; set; }
    }
}
