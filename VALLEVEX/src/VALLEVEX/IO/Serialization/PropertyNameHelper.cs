using System;
using System.Linq.Expressions;

namespace VALLEVEX.IO.Serialization
{
    /// <summary>Names a property from a lambda, so a key in a property dictionary follows a rename.</summary>
    public static class PropertyNameHelper
    {
        /// <summary>The name of the property the lambda reads, e.g. x => x.LIVE_ST gives "LIVE_ST".</summary>
        public static string GetStaticPropertyName<T>(Expression<Func<T, object>> property)
        {
            Expression body = property.Body;
            // A value-type property is boxed to object, which wraps it in a Convert.
            if (body is UnaryExpression)
                body = ((UnaryExpression)body).Operand;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
