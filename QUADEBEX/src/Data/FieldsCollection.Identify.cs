using System;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

namespace QUADEBEX.Data
{
    public partial class FieldsCollection
    {
        /// <summary>
        /// From now on, a field added to the collection without a code gets the code that
        /// DefaultFieldsCollection gives its FK. Fields that already carry a code keep it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void IdentifyFieldsByFK(FieldsCollection fieldsCollection)
        {
            fieldsCollection.CollectionChanged += OnFieldsAdded;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnFieldsAdded(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
                return;
            foreach (Field field in e.NewItems)
            {
                if (String.IsNullOrEmpty(field.FKCode))
                    field.FKCode = DefaultFieldsCollection.GetFieldCodeByFKName(field.FK);
            }
        }
    }
}
