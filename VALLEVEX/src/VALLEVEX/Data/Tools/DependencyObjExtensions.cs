using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace VALLEVEX.Data.Tools
{
    /// <summary>
    /// Searches of the element trees (visual tree first, logical tree where the visual one has no
    /// children, as with a menu's items before they are shown).
    /// </summary>
    public static class DependencyObjExtensions
    {
        /// <summary>
        /// The first descendant of type T, depth first, that the predicate accepts; null if none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T FindChild<T>(DependencyObject parent, Func<T, bool> predicate) where T : DependencyObject
        {
            T child;
            TryFindChild(parent, predicate, out child);
            return child;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryFindChild<T>(DependencyObject parent, Func<T, bool> predicate, out T child) where T : DependencyObject
        {
            child = null;
            if (parent == null)
                return false;
            foreach (DependencyObject current in GetChildren(parent))
            {
                T typed = current as T;
                if (typed != null && predicate(typed))
                {
                    child = typed;
                    return true;
                }
                if (TryFindChild(current, predicate, out child))
                    return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static System.Collections.Generic.IEnumerable<DependencyObject> GetChildren(DependencyObject parent)
        {
            int count = (parent is Visual || parent is System.Windows.Media.Media3D.Visual3D) ? VisualTreeHelper.GetChildrenCount(parent) : 0;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                    yield return VisualTreeHelper.GetChild(parent, i);
            }
            else
            {
                foreach (object logical in LogicalTreeHelper.GetChildren(parent))
                {
                    DependencyObject d = logical as DependencyObject;
                    if (d != null)
                        yield return d;
                }
            }
        }
    }
}
