using System.Collections.Generic;
using VALLEVEX.Data.Objects;

namespace VALLEVEX.Data.Collections
{
    /// <summary>The beats of one template, kept in sample order.</summary>
    public class SimpleBeatCollection : List<Beat>
    {
        private readonly Template parent;

        public SimpleBeatCollection()
        {
        }

        internal SimpleBeatCollection(Template parent)
        {
            this.parent = parent;
        }

        /// <summary>Appends a beat known to come after the others (read from a file in order).</summary>
        public void AddBeatNoSort(Beat beat)
        {
            Add(beat);
            beat.ParentTemplate = parent;
        }

        /// <summary>Appends the beats, each with this template as its parent (List.AddRange sets none).</summary>
        public new void AddRange(IEnumerable<Beat> beats)
        {
            foreach (Beat beat in beats)
                AddBeatNoSort(beat);
        }
    }
}
