using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALLEVEX.IO.Serialization.DefaultSettings
{
    /// <summary>Text values by name, stored in the settings file (e.g. the events layout by event type).</summary>
    [CollectionDataContract(Namespace = "NH300V4")]
    public class SerializableStringDictionary : Dictionary<string, string>
    {
    }
}
