using Newtonsoft.Json;
using System.IO;
using System.Text;

namespace ConfigModels.PTT
{
    /// <summary>
    /// A JSON message exchanged with the push-to-talk button. Its first member is always
    /// "msg_type", so a message reads {"msg_type":"CONFIG",...}.
    /// </summary>
    public class JSonMessage
    {
        [JsonProperty("msg_type", Order = -2)]
        public MessageTypes MessageType { get; set; }

        public JSonMessage(MessageTypes messageType)
        {
            MessageType = messageType;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Reads one message from the stream's position. Whatever follows the message, such as
        /// zero padding or the "$$" tail, is left unread.
        /// </summary>
        public static T FromJson<T>(Stream stream) where T : JSonMessage
        {
            using (var streamReader = new StreamReader(stream, Encoding.UTF8, false, 1024, true))
            using (var jsonReader = new JsonTextReader(streamReader))
            {
                return new JsonSerializer().Deserialize<T>(jsonReader);
            }
        }

        public static T FromJson<T>(byte[] buffer) where T : JSonMessage
        {
            using (var stream = new MemoryStream(buffer))
            {
                return FromJson<T>(stream);
            }
        }
    }
}
