/*
 * Reads one TConfigModel from XML, using a serializer built for that type on every call.
 */
using System.Xml;
using System.Xml.Serialization;

namespace com.lanmeno.telvonia.Presenters
{
    public partial class ConfigAppPresenter<TConfigView, TConfigModel>
    {
        private TConfigModel XMLDeserialize(XmlReader reader)
        {
            var ser = new XmlSerializer(typeof(TConfigModel));
            return (TConfigModel)ser.Deserialize(reader);
        }
    }
}
