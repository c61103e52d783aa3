using System.Collections.Generic;
using VALLEVEX.Data.Objects;

namespace VALLEVEX.Data.Collections
{
    public class TemplateCollection : List<Template>
    {
        public void AddQuiet(Template template)
        {
            Add(template);
        }

        public void InsertObserve(int index, Template template)
        {
            Insert(index, template);
        }
    }
}
