namespace VALLEVEX.IO.Serialization.TemplatesAndBeats
{
    public partial class TemplatesAndBeatsSerializableCollection
    {
        /// <summary>An empty collection, filled by ReadFromStream.</summary>
        public TemplatesAndBeatsSerializableCollection()
        {
        }
    }
}
