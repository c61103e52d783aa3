/*
 * Holds a list of string labels, replaceable through the property or SetLabels.
 */
using System.Collections.Generic;

namespace Labels
{
    internal interface ILabelSource
    {
        List<string> Labels { get; set; }

        void SetLabels(List<string> labels);
    }
}
