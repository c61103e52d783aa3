/*
 * Builds, once, a table that holds a list of AllowableEventType entries for each event type, plus
 * a separate all-disabled list. The first read of Instance runs the private constructor, which
 * asks the factory for a compatibility object for each enum value and stores its row elements.
 * Values the factory rejects get no entry. Callers should check ContainsRow before GetMatrixRow,
 * and every caller gets the same stored list objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VALLEVEX.Data;

namespace VALLEVEX.Viewers
{
    public partial class CompatibilityMatrix
    {
        private Dictionary<EventType, List<AllowableEventType>> rows;
        private static CompatibilityMatrix instance;
        private int capacity;
        private static readonly object syncRoot;
        private List<AllowableEventType> allDisabledRow;

        static CompatibilityMatrix()
        {
            instance = null;
            syncRoot = new object();
        }

        private CompatibilityMatrix()
        {
            capacity = Enum.GetValues(typeof(EventType)).Length;
            rows = new Dictionary<EventType, List<AllowableEventType>>();
            FillRows();
            FillAllDisabledRow();
        }

        public static CompatibilityMatrix Instance
        {
            get
            {
                // Taking the lock on every read keeps two first callers from building two
                // matrices.
                lock (syncRoot)
                {
                    if (instance == null)
                    {
                        instance = new CompatibilityMatrix();
                    }
                    return instance;
                }
            }
        }

        private void FillRows()
        {
            foreach (EventType eventType in Enum.GetValues(typeof(EventType)))
            {
                AddRow(eventType);
            }
        }

        private void FillAllDisabledRow()
        {
            CompatibilityEventTypeFactory factory = new CompatibilityEventTypeFactory();
            try
            {
                BaseCompatibilityEventType compatibilityEventType = factory.CreateAllEventsDisabled();
                allDisabledRow = compatibilityEventType.GetRowElements();
            }
            catch (Exception e)
            {
                // If creation fails, allDisabledRow stays null, so GetAllDisabledRow then returns
                // null.
                Trace.WriteLine(e.Message);
            }
        }

        public List<AllowableEventType> GetMatrixRow(EventType eventType)
        {
            // Throws KeyNotFoundException for an event type whose row was skipped in AddRow.
            return rows[eventType];
        }

        private void AddRow(EventType eventType)
        {
            List<AllowableEventType> row = new List<AllowableEventType>(capacity);
            CompatibilityEventTypeFactory factory = new CompatibilityEventTypeFactory();
            try
            {
                BaseCompatibilityEventType compatibilityEventType = factory.CreateCompatibilityEventType(eventType);
                row = compatibilityEventType.GetRowElements();
                // The row is added only after GetRowElements succeeds, so a failure leaves no key
                // at all. A repeated enum value would make Add throw ArgumentException, which the
                // trace branch below catches.
                rows.Add(eventType, row);
            }
            catch (NotImplementedException)
            {
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        internal bool ContainsRow(EventType eventType)
        {
            return rows.ContainsKey(eventType);
        }

        internal List<AllowableEventType> GetAllDisabledRow()
        {
            return allDisabledRow;
        }
    }
}
