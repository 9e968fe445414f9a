using Newtonsoft.Json;

namespace ConfigModels.PTT
{
    /// <summary>
    /// One rule of the button: in a state, on a button press or an event, perform an action for a
    /// duration.
    /// </summary>
    public class Trigger
    {
        [JsonProperty("button_state")]
        public ButtonStates ButtonState { get; set; }

        [JsonProperty("action")]
        public Actions Action { get; set; }

        [JsonProperty("duration")]
        public int Duration { get; set; }

        [JsonProperty("state")]
        public States State { get; set; }

        [JsonProperty("event")]
        public Events Event { get; set; }
    }
}
