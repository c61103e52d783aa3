/*
 * Orders event objects by the prematurity of the beat each one starts on, placing more premature
 * events first; each comparison finds both events' beats in the global beat list and scores them
 * through the prematurity analysis.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using VALLEVEX.Data.Objects;
using static VALLEVEX.Data.Static.Collections;
using VALLEVEX.Controls.SVEEditor;

namespace EventOrdering
{
    partial class EventStartComparer : IComparer
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Compare(object a, object b)
        {
            // Both arguments must be EventObj; any other type throws InvalidCastException at the
            // cast.
            long startSample = ((EventObj)a).startSample;
            long startSample2 = ((EventObj)b).startSample;
            // The beat index comes from matching the start sample against the global beat list.
            int indexA = GlobalBeatsList.IndexOf(startSample, new az.BeatStartComparer());
            int indexB = GlobalBeatsList.IndexOf(startSample2, new az.BeatStartComparer());
            int prematurityA = GetPrematurity(indexA);
            int prematurityB = GetPrematurity(indexB);
            // The order is descending: if a scores 30 and b scores 10, a gets -1 and sorts first,
            // and equal scores return 0.
            if (prematurityA < prematurityB)
            {
                return 1;
            }
            if (prematurityA > prematurityB)
            {
                return -1;
            }
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EventStartComparer()
        {
            // Initialize runs before kbo receives the new instance.
            Initialize();
            kbo(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetPrematurity(int beatIndex)
        {
            // Passes the beat index unchanged to the prematurity analysis.
            return PrematurityAfterAnalysis.CalculatePrematurity(beatIndex);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsReady()
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsPending()
        {
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
            Platform.StubHolder.DoNothing();
        }
    }
}
