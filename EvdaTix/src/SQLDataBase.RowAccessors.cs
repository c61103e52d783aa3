/*
 * Static accessors that take an untyped row object, cast it to a known row type (Study, PlanTest,
 * ObjectDB or DiaryObject) and return one property of it, so code holding only object can read
 * typed fields. Each is a one-line method marked NoInlining, so the JIT keeps it as its own call
 * instead of folding it into the caller. The methods share no state and need no call order.
 */
using System;
using System.Windows.Forms;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace EvdaTix
{
    public partial class SQLDataBase : DataBase
    {
        /// <summary>
        /// The caller must pass a Study. Any other type makes the cast throw InvalidCastException,
        /// and a null item throws before any value is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetStudyTotalSubjects(object item)
        {
            return ((Study)item).TotalSubjects;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static short GetStudyActive(object item)
        {
            return ((Study)item).Active;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static short GetStudyDeleted(object item)
        {
            return ((Study)item).Deleted;
        }

        /// <summary>
        /// The declared return type is object, so the caller must cast or convert the value itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPlanTestOptionalValue(object item)
        {
            return ((PlanTest)item).OptionalValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPlanTestPlanName(object item)
        {
            return ((PlanTest)item).PlanName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetPlanTestEndDate(object item)
        {
            return ((PlanTest)item).EndDate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static uint GetPlanTestTestType(object item)
        {
            return ((PlanTest)item).TestType;
        }

        /// <summary>
        /// Reads the Plan_Raw_ID property under a differently cased method name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static uint GetPlanTestPlanRawId(object item)
        {
            return ((PlanTest)item).Plan_Raw_ID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPlanTestFileName(object item)
        {
            return ((PlanTest)item).FileName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetPlanTestTestDate(object item)
        {
            return ((PlanTest)item).TestDate;
        }

        /// <summary>
        /// Unlike its neighbours, this accessor casts to ObjectDB, so it accepts only that type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetObjectTotal(object item)
        {
            return ((ObjectDB)item).Total;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetPlanTestUpload(object item)
        {
            return ((PlanTest)item).Upload;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPlanTestUploadAddress(object item)
        {
            return ((PlanTest)item).UploadAddress;
        }

        /// <summary>
        /// The three Diary accessors cast to DiaryObject. As with the others, a mismatched item
        /// throws at the cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static uint GetDiaryRowId(object item)
        {
            return ((DiaryObject)item).RowID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetDiaryTimeStamp(object item)
        {
            return ((DiaryObject)item).TimeStamp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static uint GetDiaryTid(object item)
        {
            return ((DiaryObject)item).TID;
        }
    }
}
