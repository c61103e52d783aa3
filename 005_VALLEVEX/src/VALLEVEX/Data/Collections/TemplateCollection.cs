using System.Collections.Generic;
using VALLEVEX.Data.Objects;

namespace VALLEVEX.Data.Collections
{
    public class TemplateCollection : List<Template>
    {
    }
}
