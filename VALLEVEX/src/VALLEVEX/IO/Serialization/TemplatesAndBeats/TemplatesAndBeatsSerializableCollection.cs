/*
 * Converts between in-memory template collections and a flat, array-based form that can be written
 * to and read from a binary stream. The constructor splits each template into parallel arrays that
 * share one index: a serializable beat group, its annotation, its id and its status. WriteToStream
 * and ReadFromStream carry the count, the groups, the annotation names and the ids in one fixed
 * order, but not the statuses. GetTemplateAndBeatsCollections rebuilds templates and beats from
 * these arrays. It also builds one combined beat collection, sorts it by start and passes it to
 * ALG.InitBeats.
 */
using System.IO;
using System.Linq;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Detection;
using VALLEVEX.IO.Serialization.Beats;

namespace VALLEVEX.IO.Serialization.TemplatesAndBeats
{
    [System.Serializable]
    [System.Runtime.Serialization.DataContract(Namespace = "NH300V4")]
    public partial class TemplatesAndBeatsSerializableCollection
    {
        #region Public Methods
        /// <summary>
        /// Release resources.
        /// </summary>
        public void Clean()
        {
            // Drops the references to the per-template arrays so their beat data can be collected,
            // and zeroes the count to match.
            groupedBeatColecctions = null;
            collectionsNumber = 0;
            groupedAnnotation = null;
            templateId = null;
        }

        /// <summary>
        /// Constructors
        /// </summary>
        /// <param name="templates"></param>
        public TemplatesAndBeatsSerializableCollection(TemplateCollection templates)
        {
            // Count() comes from System.Linq; every parallel array is sized to the template count
            // before any slot is filled.
            collectionsNumber = templates.Count();

            groupedBeatColecctions = new BeatsSerializableCollection[collectionsNumber];
            groupedAnnotation = new Annotation[collectionsNumber];
            templateId = new int[collectionsNumber];
            templateStatus = new int[collectionsNumber];

            // The count is reset and reused as the write position, so after the loop it again
            // equals the number of templates; for example, three templates fill slots 0, 1 and 2
            // and leave it at 3.
            collectionsNumber = 0;

            foreach (var template in templates)
            {
                // Each template's beats become their own serializable group, at the same index as
                // that template's annotation, id and status.
                groupedBeatColecctions[collectionsNumber] = new BeatsSerializableCollection(template.BEATsList);
                groupedAnnotation[collectionsNumber] = template.TemplateAnnotation;
                templateId[collectionsNumber] = template.TemplateId;
                // The status is kept as its int value and cast back to Template.TemplateStatus
                // when the templates are rebuilt.
                templateStatus[collectionsNumber] = (int)template.Status;

                collectionsNumber++;
            }
        }
        /// <summary>
        /// Converts to collections from read file
        /// </summary>
        /// <param name="templatesColl"></param>
        /// <param name="beatsCollection">beat collection of all templates</param>
        public void GetTemplateAndBeatsCollections(out TemplateCollection templatesColl, out BeatCollection beatsCollection)
        {
            // The total beat count over all groups sizes the combined collection; groups with 3
            // and 5 beats give a capacity of 8.
            int bc = 0;
            for (int i = 0; i < groupedBeatColecctions.Length; i++)
            {
                bc += groupedBeatColecctions[i].cnt; //calculate summary count
            }

            beatsCollection = new BeatCollection(bc);
            templatesColl = new TemplateCollection();

            // With no collections, both empty collections are returned and ALG.InitBeats is not
            // called.
            if (collectionsNumber <= 0) return;

            for (int i = 0; i < collectionsNumber; i++)
            {
                Template template;
                // templateStatus is null when this object came from ReadFromStream, because the
                // binary format carries no statuses, so those templates get the Default status.
                if (templateStatus != null)
                {
                    template = new Template(groupedAnnotation[i], templateId[i], (Template.TemplateStatus)templateStatus[i]);
                }
                else
                {
                    template = new Template(groupedAnnotation[i], templateId[i], Template.TemplateStatus.Default);
                }
                // Presizing each template's beat list to its group's count lets the adds below fit
                // without growing the list.
                template.BEATsList.Capacity = groupedBeatColecctions[i].cnt;
                templatesColl.Add(template);
            }

            int index = 0;
            // index walks the groups in the order the templates were added, so group i fills the
            // beat list of template i and its beats take that template's annotation.
            foreach (var gBEATs in groupedBeatColecctions)
            {
                for (int k = 0; k < gBEATs.cnt; k++)
                {
                    var beat = new Beat(gBEATs.refSamples[k]);
                    beat.annotation = groupedAnnotation[index];
                    beat.qt = gBEATs.qts[k];
                    beat.refShift = gBEATs.refShifts[k];
                    beat.refStartSample = gBEATs.refStartSamples[k];
                    // ToArray gives the beat its own array instead of sharing the group's.
                    beat.vShift = gBEATs.vShifts[k].ToArray();
                    beat.st = gBEATs.sts[k].ToArray();

                    // Every beat goes into both the combined collection and its template's list;
                    // only the combined collection is sorted below, and the template lists keep
                    // group order.
                    beatsCollection.Add(beat);
                    templatesColl[index].BEATsList.AddBeatNoSort(beat); //fast insert
                }

                index++;
            }

            // The combined collection must be ordered by start before ALG.InitBeats runs on it.
            beatsCollection.Sort(new BeatStartComparer());
            ALG.InitBeats(beatsCollection);
        }


        /// <summary>
        /// Writing TemplatesAndBeatsSerializableCollection to stream
        /// </summary>
        /// <param name="toWrite">TemplatesAndBeatsSerializableCollection</param>
        /// <param name="where">stream</param>
        public static void WriteToStream(TemplatesAndBeatsSerializableCollection toWrite, Stream where)
        {
            BinaryWriter writer = new BinaryWriter(where);
            WriteToStream(toWrite, writer);
        }

        /// <summary>
        /// Writing TemplatesAndBeatsSerializableCollection to stream
        /// </summary>
        /// <param name="toWrite">TemplatesAndBeatsSerializableCollection</param>
        /// <param name="writer">stream</param>
        public static void WriteToStream(TemplatesAndBeatsSerializableCollection toWrite, BinaryWriter writer)
        {
            // Layout: an Int32 count, then for each collection the beat group, the annotation name
            // as a length-prefixed string, and the Int32 id; ReadFromStream reads them in exactly
            // this order.
            writer.Write(toWrite.collectionsNumber);
            for (int i = 0; i < toWrite.collectionsNumber; i++)
            {
                BeatsSerializableCollection.WriteToStream(toWrite.groupedBeatColecctions[i], writer);
                writer.Write(toWrite.groupedAnnotation[i].ToString());
                writer.Write(toWrite.templateId[i]);
            }
        }

        /// <summary>
        /// Reads TemplatesAndBeatsSerializableCollection from stream.
        /// </summary>
        /// <param name="from">stream.</param>
        /// <returns>TemplatesAndBeatsSerializableCollection.</returns>
        public static TemplatesAndBeatsSerializableCollection ReadFromStream(Stream from, int channels)
        {
            BinaryReader reader = new BinaryReader(from);
            // channels is passed on to every beat group read.
            return ReadFromStream(reader, channels);
        }

        /// <summary>
        /// Reads TemplatesAndBeatsSerializableCollection from stream.
        /// </summary>
        /// <param name="reader">stream.</param>
        /// <returns>TemplatesAndBeatsSerializableCollection.</returns>
        public static TemplatesAndBeatsSerializableCollection ReadFromStream(BinaryReader reader, int channels)
        {
            TemplatesAndBeatsSerializableCollection toRead;
            toRead = new TemplatesAndBeatsSerializableCollection();
            toRead.collectionsNumber = reader.ReadInt32();
            // The count is checked before any array is sized, so a corrupt count fails with
            // InvalidDataException instead of causing a huge allocation.
            CheckCollectionsNumber(reader, toRead.collectionsNumber);
            toRead.groupedBeatColecctions = new BeatsSerializableCollection[toRead.collectionsNumber];
            toRead.groupedAnnotation = new Annotation[toRead.collectionsNumber];
            // templateStatus is not assigned here, so it stays null on the returned object.
            toRead.templateId = new int[toRead.collectionsNumber];
            for (int i = 0; i < toRead.collectionsNumber; i++)
            {
                toRead.groupedBeatColecctions[i] = BeatsSerializableCollection.ReadFromStream(reader, channels);

                // The annotation is stored by name and parsed ignoring case; a name that matches
                // no Annotation value makes Enum.Parse throw.
                toRead.groupedAnnotation[i] = ((Annotation)System.Enum.Parse(typeof(Annotation), reader.ReadString(), true));
                toRead.templateId[i] = reader.ReadInt32();
            }

            return toRead;
        }

        #endregion Public Methods

        /// <summary>
        /// Each stored collection takes at least a string length prefix and an id.
        /// </summary>
        private static void CheckCollectionsNumber(BinaryReader reader, int count)
        {
            // A BinaryWriter string needs at least one length-prefix byte and the id needs four,
            // so five bytes per collection is a lower bound; the bytes of the beat groups are not
            // counted.
            const int minBytesPerCollection = 1 + sizeof(int);
            if (count < 0)
                throw new InvalidDataException("Invalid number of template collections.");
            Stream stream = reader.BaseStream;
            // Only seekable streams get this size check: with 103 bytes left, 103 / 5 = 20
            // collections are allowed and 21 is rejected. Non-seekable streams are only checked
            // for negative counts.
            if (stream != null && stream.CanSeek && count > (stream.Length - stream.Position) / minBytesPerCollection)
                throw new InvalidDataException("Invalid number of template collections.");
        }

        #region Public Members
        /// <summary>
        /// Number of collections.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int collectionsNumber;
        /// <summary>
        /// Normal beats collection.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public BeatsSerializableCollection[] groupedBeatColecctions;
        /// <summary>
        /// Annotations of a template.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public Annotation[] groupedAnnotation;
        /// <summary>
        /// Ids.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int[] templateId;
        /// <summary>
        /// Statuses of a template.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int[] templateStatus;
        #endregion
    }
}
