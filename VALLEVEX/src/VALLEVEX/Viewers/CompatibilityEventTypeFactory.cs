/*
 * Maps each supported event type to its compatibility object, whose GetRowElements supplies one
 * row of the compatibility matrix. Any other value throws NotImplementedException, with a message
 * made from a localized format string filled with the event type. CompatibilityMatrix catches
 * exactly that exception and skips the row, so a new EventType member without a case here gets no
 * matrix row. The all-disabled object is built through a separate method because it has no event
 * type of its own.
 */
using System;
using VALLEVEX.Data;

namespace VALLEVEX.Viewers
{
    public partial class CompatibilityEventTypeFactory
    {
        public CompatibilityEventTypeFactory()
        {
            jme(this);
        }

        public BaseCompatibilityEventType CreateCompatibilityEventType(EventType eventType)
        {
            switch (eventType)
            {
                case EventType.Pause:
                    return new CompatibilityPause();
                case EventType.Bradycardia:
                    return new CompatibilityBradycardia();
                case EventType.Tachycardia:
                    return new CompatibilityTachycardia();
                case EventType.Paced_Beat:
                    return new CompatibilityPaced_Beat();
                case EventType.ST:
                    return new CompatibilityST();
                case EventType.Unconducted_Pacer:
                    return new CompatibilityUnconducted_Pacer();
                case EventType.SVE:
                    return new CompatibilitySVE();
                case EventType.VPB:
                    return new CompatibilityVPB();
                case EventType.VPB_Tachycardia:
                    return new CompatibilityVPB_Tachycardia();
                case EventType.VPB_Trigeminy:
                    return new CompatibilityVPB_Trigeminy();
                case EventType.Couplet_SVE:
                    return new CompatibilityCouplet_SVE();
                case EventType.VPB_Fibrillation:
                    return new CompatibilityVPB_Fibrillation();
                case EventType.Couplet_VPB:
                    return new CompatibilityCouplet_VPB();
                case EventType.VPB_Flutter:
                    return new CompatibilityVPB_Flutter();
                case EventType.VPB_Bigeminy:
                    return new CompatibilityVPB_Bigeminy();
                case EventType.Triplet_VPB:
                    return new CompatibilityTriplet_VPB();
                case EventType.SVE_Run:
                    return new CompatibilitySVE_Run();
                case EventType.Custom:
                    return new CompatibilityCustom();
                case EventType.Atrial_Fibrillation:
                    return new CompatibilityAtrial_Fibrillation();
                case EventType.UserDefined:
                    return new CompatibilityUserEvent();
                // This branch is reached by enum members without a case and by numeric values cast
                // to EventType that name no member.
                default:
                    throw new NotImplementedException((string)FormatString(GetLocalizedString(84838), eventType));
            }
        }

        internal BaseCompatibilityEventType CreateAllEventsDisabled()
        {
            return new CompatibilityAllEventsDisabled();
        }

        internal static object GetLocalizedString(int id)
        {
            return Resources2.StringTable.ubw(id);
        }

        internal static object FormatString(object format, object argument)
        {
            // The format is cast to string, so a resource entry that is not a string throws
            // InvalidCastException here. A null format makes string.Format throw
            // ArgumentNullException.
            return string.Format((string)format, argument);
        }
    }
}
