using Newtonsoft.Json;

namespace ConfigModels.PTT
{
    /// <summary>
    /// The CONFIG message: the button's whole configuration.
    /// </summary>
    public class PTTConfigMessage : JSonMessage
    {
        [JsonProperty("params")]
        public PTTParams Params { get; set; }

        public PTTConfigMessage() : base(MessageTypes.CONFIG)
        {
        }
    }
}
