/*
 * Sends study, plan, answer, site and diary records to named stored procedures, and loads search
 * and lookup lists. Most insert and update methods build an ordered object array with the
 * procedure name first and the arguments after it in positional order. They pass it, with the
 * connection string, to the record's executeReq and return its bool. Where no record is passed in,
 * a new ObjectDB is created only to run the call. Search and lookup methods replace the shared
 * base.m_ldb with a new ListsObjectDB, set its parameter array where needed, then call
 * initObjectList, so each call discards the list left by the one before. insertStudy first turns
 * related text values into IDs through isPropertyExist.
 */
namespace EvdaTix
{
    using System;
    using System.Runtime.CompilerServices;

    public partial class SQLDataBase : DataBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool insertStudy(Study studyobj)
        {
            // Each ID stays 0 when its property is not found, and that 0 is then sent in its
            // argument slot.
            uint investigatorId = 0;
            uint lastNameId = 0;
            uint protocolId = 0;
            uint firstLastNameId = 0;
            uint purposeId = 0;
            uint allocationId = 0;
            uint listPurposeId = 0;
            uint middleNameId = 0;
            uint relatedInfoId = 0;
            uint keywordsId = 0;

            // Each lookup builds a Property from a study value and a kind code, and passes the
            // same code to isPropertyExist. Only when that returns true is the ID read back from
            // the same Property object.
            Property property = new Property(studyobj.Investigator, 6);
            if (this.isPropertyExist(property, 6))
            {
                investigatorId = property.ID;
            }
            // The value here comes from studySponsor, not from a field of the study, and its ID is
            // kept in lastNameId.
            property = new Property(this.studySponsor(studyobj), 7);
            if (this.isPropertyExist(property, 7))
            {
                lastNameId = property.ID;
            }
            property = new Property(studyobj.Protocol, 11);
            if (this.isPropertyExist(property, 11))
            {
                protocolId = property.ID;
            }
            property = new Property(this.studyClassification(studyobj), 12);
            if (this.isPropertyExist(property, 12))
            {
                firstLastNameId = property.ID;
            }
            property = new Property(studyobj.Purpose, 13);
            if (this.isPropertyExist(property, 13))
            {
                purposeId = property.ID;
            }
            property = new Property(studyobj.Allocation, 14);
            if (this.isPropertyExist(property, 14))
            {
                allocationId = property.ID;
            }
            property = new Property((string) studyobj.listPurpose, 15);
            if (this.isPropertyExist(property, 15))
            {
                listPurposeId = property.ID;
            }
            // The phase text from studyPhase resolves into middleNameId, which is sent just before
            // relatedInfoId.
            property = new Property(this.studyPhase(studyobj), 16);
            if (this.isPropertyExist(property, 16))
            {
                middleNameId = property.ID;
            }
            property = new Property(studyobj.RelatedInfo, 17);
            if (this.isPropertyExist(property, 17))
            {
                relatedInfoId = property.ID;
            }
            property = new Property(this.studyId(studyobj), 19);
            if (this.isPropertyExist(property, 19))
            {
                keywordsId = property.ID;
            }
            // Argument order follows the positional parameters of uspAddNewStudy. The literal 0
            // sits between the status text and the title, and each resolved ID sits between text
            // values built by the study's own text helpers.
            return studyobj.executeReq(base.ConnectionString, "", new object[] { "dbo.uspAddNewStudy", studyobj.ID, studyobj.textStatus(), 0, studyobj.Title, studyobj.textDepartment(), investigatorId, lastNameId, protocolId, firstLastNameId, studyobj.textSponsorId(), studyobj.CompletionDate, studyobj.textDetails(), purposeId, allocationId, listPurposeId, middleNameId, relatedInfoId, studyobj.textMasking(), keywordsId, studyobj.Remarks, studyobj.textLastVarified(), studyobj.textFirstReceived() });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void searchStudies(params object[] parameterValues)
        {
            try
            {
                // Slot 0 of m_Params holds the table name dt_ListStudies, and the caller's first
                // three values follow it.
                base.m_ldb = new ListsObjectDB(base.ConnectionString, "dbo.s_SearchStudy", "", "dt_ListStudies", "", "@SearchContent");
                base.m_ldb.m_objectParam = true;
                base.m_ldb.m_Params = new object[4];
                base.m_ldb.m_Params[0] = "dt_ListStudies";
                // A null caller value leaves its slot null, because a new object array starts with
                // every element null. parameterValues needs at least three entries, or indexing
                // throws and the catch rethrows.
                if (parameterValues[0] != null)
                {
                    base.m_ldb.m_Params[1] = parameterValues[0];
                }
                if (parameterValues[1] != null)
                {
                    base.m_ldb.m_Params[2] = parameterValues[1];
                }
                // Null and the empty string are treated alike here. For caller values ("a", null,
                // ""), m_Params ends as {"dt_ListStudies", "a", null, null}.
                if ((parameterValues[2] == null) || parameterValues[2].Equals(""))
                {
                    base.m_ldb.m_Params[3] = null;
                }
                else
                {
                    base.m_ldb.m_Params[3] = parameterValues[2];
                }
                base.m_ldb.initObjectList();
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void searchStudiesBySite(params object[] parameterValues)
        {
            try
            {
                // This uses the same procedure as searchStudies, but with the dt_ListStudySite
                // table and only two caller values, so the array has three slots.
                base.m_ldb = new ListsObjectDB(base.ConnectionString, "dbo.s_SearchStudy", "", "dt_ListStudySite", "", "@SearchContent");
                base.m_ldb.m_objectParam = true;
                base.m_ldb.m_Params = new object[3];
                base.m_ldb.m_Params[0] = "dt_ListStudySite";
                if (parameterValues[0] != null)
                {
                    base.m_ldb.m_Params[1] = parameterValues[0];
                }
                // An empty or null search text becomes DBNull.Value in this method, not a plain
                // null.
                if ((parameterValues[1] == null) || parameterValues[1].Equals(""))
                {
                    base.m_ldb.m_Params[2] = DBNull.Value;
                }
                else
                {
                    base.m_ldb.m_Params[2] = parameterValues[1];
                }
                base.m_ldb.initObjectList();
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void searchForSubjects(params object[] parameterValues)
        {
            try
            {
                // This uses s_SearchSubject with the dt_ListSubjects table and reads three caller
                // values, laid out like searchStudies.
                base.m_ldb = new ListsObjectDB(base.ConnectionString, "dbo.s_SearchSubject", "", "dt_ListSubjects", "", "@SearchContent");
                base.m_ldb.m_objectParam = true;
                base.m_ldb.m_Params = new object[4];
                base.m_ldb.m_Params[0] = "dt_ListSubjects";
                if (parameterValues[0] != null)
                {
                    base.m_ldb.m_Params[1] = parameterValues[0];
                }
                if (parameterValues[1] != null)
                {
                    base.m_ldb.m_Params[2] = parameterValues[1];
                }
                // When the third value is null or empty, the literal "@SubjectSearchContent" goes
                // into the slot instead of a null.
                if ((parameterValues[2] == null) || parameterValues[2].Equals(""))
                {
                    base.m_ldb.m_Params[3] = "@SubjectSearchContent";
                }
                else
                {
                    base.m_ldb.m_Params[3] = parameterValues[2];
                }
                base.m_ldb.initObjectList();
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Adds a plan test row for study St_ID. A literal 0 sits between the end date and the
        /// status code b, followed by the stage number, the upload text and the message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool insertPlanTest(PlanTest obj_p, int St_ID)
        {
            // The status code stays 0 unless planOptionalValue is exactly "Warning" (1) or "Error" (2).
            // The comparison is case-sensitive, and any other text stays 0.
            int b = 0;
            if (this.planOptionalValue(obj_p).Equals("Warning"))
            {
                b = 1;
            }
            if (this.planOptionalValue(obj_p).Equals("Error"))
            {
                b = 2;
            }
            // Both dates are sent as text with a four-digit year, a two-digit month and a
            // two-digit day joined by dashes. The end date comes from planEndDate, not from
            // a field of obj_p.
            return obj_p.executeReq(base.ConnectionString, "", new object[] { "dbo.p_add_PlanTest", (object) obj_p.ID, (object) St_ID, this.planName(obj_p), obj_p.StartDate.ToString("yyyy-MM-dd"), this.planEndDate(obj_p).ToString("yyyy-MM-dd"), (object) 0, (object) b, (object) obj_p.StageNumber, this.planUpload(obj_p), obj_p.Message });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool insertPlanTestAnswers(PlanTest obj_p, int St_ID, int SiteID, int SubjectID)
        {
            // flag is true only when planOptionalValue returns exactly "true" in lower case, so
            // "True" gives false.
            bool flag = this.planOptionalValue(obj_p).Equals("true");
            // The answer date is today's local date as yyyy-MM-dd text, not a value from obj_p. An
            // empty string fills the slot between uploadFileName and VisitNumber.
            return obj_p.executeReq(base.ConnectionString, "", new object[] { "dbo.p_add_PlanTestAnswer", (object) obj_p.ID, (object) St_ID, (object) SubjectID, (object) SiteID, this.testTypeDesc(obj_p), (object) flag, this.planUpload(obj_p), DateTime.Now.ToString("yyyy-MM-dd"), this.uploadFileName(obj_p), "", obj_p.VisitNumber, (object) obj_p.TestID, this.uploadAddress(obj_p) });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool insertQuestAnswers(Property obj, int St_ID, int SiteID, int SubjectID)
        {
            int num = 0;
            // answerStatus maps CombinedField to the integer status sent after CombinedField2.
            num = this.answerStatus(obj.CombinedField);
            // object.Equals compares Files with the empty string by value when Files is a string.
            // Only an empty string sends DBNull.Value in the last slot. A null Files does not
            // equal "" and is passed on as null.
            if (object.Equals(obj.Files, ""))
            {
                return obj.executeReq(base.ConnectionString, "", new object[] { "dbo.p_add_PlanQuestionAnswer", obj.ID, St_ID, SiteID, SubjectID, obj.Total, obj.CombinedField2, num, DBNull.Value });
            }
            return obj.executeReq(base.ConnectionString, "", new object[] { "dbo.p_add_PlanQuestionAnswer", obj.ID, St_ID, SiteID, SubjectID, obj.Total, obj.CombinedField2, num, obj.Files });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool insertPrereqAnswers(Property obj, int St_ID, int SiteID, int SubjectID)
        {
            int num = 0;
            num = this.answerStatus(obj.CombinedField);
            // Unlike insertQuestAnswers, this call takes the answer from propertyValue rather than
            // obj.Total. It always sends DBNull.Value after the status and then appends obj.Files.
            return obj.executeReq(base.ConnectionString, "", new object[] { "dbo.p_AddPlanPrereqAnswer", obj.ID, St_ID, SiteID, SubjectID, this.propertyValue(obj), obj.CombinedField2, num, DBNull.Value, obj.Files });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool insertFields(ObjectDB obj, int St_ID)
        {
            int num = 0;
            int num2 = 0;
            // num becomes 1 only when CombinedField, with null turned into empty text by
            // emptyIfNull, equals "N" with matching case.
            if (this.emptyIfNull(obj.CombinedField).Equals("N"))
            {
                num = 1;
            }
            // CombinedField2 must be non-null, since ToUpper is called on it directly.
            // Upper-casing first means both "n" and "N" set num2 to 1.
            if (((string) obj.CombinedField2).ToUpper().Equals("N"))
            {
                num2 = 1;
            }
            // The two flags follow obj.Value in that order, with St_ID last. insertSetupFields
            // calls the same procedure with caller-supplied values.
            return obj.executeReq(base.ConnectionString, "", new object[] { "dbo.p_add_PlanField", obj.ID, obj.Value, num, num2, St_ID });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool insertStudySite(ObjectDB obj, int St_ID)
        {
            // The first argument is always -1. The site comes from obj.ID, with obj.Total after
            // it.
            return obj.executeReq(base.ConnectionString, "", new object[] { "dbo.s_AssignStudyToSite", -1, St_ID, obj.ID, obj.Total });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool insertStudySiteRemarks(ObjectDB obj, int St_ID, int SiteID, int SubjectID)
        {
            // Sends the remark text from obj.Value and then CombinedField, after the study, site
            // and subject IDs.
            return obj.executeReq(base.ConnectionString, "", new object[] { "dbo.p_AddStudySiteRemark", obj.ID, St_ID, SiteID, SubjectID, obj.Value, obj.CombinedField });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool insertStudySiteAttachments(ObjectDB obj, int St_ID, int SiteID, int SubjectID)
        {
            // Same layout as insertStudySiteRemarks, but obj.Name takes the place of obj.Value.
            return obj.executeReq(base.ConnectionString, "", new object[] { "dbo.p_AddStudySiteAttachment", obj.ID, St_ID, SiteID, SubjectID, obj.Name, obj.CombinedField });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool deleteStudySitesSubjects(uint St_ID)
        {
            // An empty ObjectDB is created only to run the procedure, with St_ID as the sole
            // argument.
            ObjectDB b = new ObjectDB();
            return b.executeReq(base.ConnectionString, "", new object[] { "dbo.s_DeleteStudySitesSubjects", St_ID });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void getOptionalTypes()
        {
            // Any exception is dropped. If the constructor throws, m_ldb keeps the previous list;
            // if initObjectList throws, m_ldb holds the new list.
            try
            {
                base.m_ldb = new ListsObjectDB(base.ConnectionString, "dbo.q_SelectOptionalTypes", "N/A", "", "N/A", "");
                base.m_ldb.initObjectList();
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void getRace_Kinds(string race)
        {
            string str;
            try
            {
                // race must be non-null, since Equals is called on it. An empty race leaves the
                // filter text empty.
                if (race.Equals(""))
                {
                    str = "";
                }
                else
                {
                    // Single quotes in race are doubled before being placed in the quoted filter
                    // text, so a'b becomes a''b.
                    str = " temp_SelectRace_KIND where Race='" + Convert.ToString(race).Replace("'", "''");
                }
                base.m_ldb = new ListsObjectDB(base.ConnectionString, "dbo.temp_SelectKIND", str, "", "Select Race '", "", "_RaceK");
                base.m_ldb.initObjectList();
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void getTest_Types()
        {
            // As in getOptionalTypes, any error is dropped and the method returns normally.
            try
            {
                base.m_ldb = new ListsObjectDB(base.ConnectionString, "dbo.q_SelectTypes", "Name_Type='Test Type'", "", "select name_of_test from ", "", "subjects_count_view");
                base.m_ldb.initObjectList();
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void getOptionalValues()
        {
            try
            {
                // Unlike the two lookups above, failures here are rethrown to the caller.
                base.m_ldb = new ListsObjectDB(base.ConnectionString, "dbo.q_SelectValuesbyTestName", "", "tableOptionalValues", "Where TestName='", "", "dbo.q_SelectOptionalTypes");
                base.m_ldb.initObjectList();
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void getOptionalValuesbyQuestion(int QID)
        {
            try
            {
                // QID is turned into text and appended after "Where QuestionId=", so 42 gives
                // "Where QuestionId=42". Being an int, it adds no quote characters.
                string str = "Where QuestionId=" + Convert.ToString(QID);
                base.m_ldb = new ListsObjectDB(base.ConnectionString, "dbo.q_SelectValuesbyTestName", str, "", "id", "", "");
                base.m_ldb.initObjectList();
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void updateUploadParameters(PlanTest obj_p)
        {
            try
            {
                // UploadDate is sent as yyyy-MM-dd text. The bool from executeReq is discarded, so
                // a false result does not reach the caller.
                obj_p.executeReq(base.ConnectionString, "", new object[] { "dbo.p_Update_PlanTestAnswer", obj_p.ID, this.uploadAddress(obj_p), obj_p.UploadDate.ToString("yyyy-MM-dd"), obj_p.UploadMechanism, this.planUpload(obj_p), obj_p.UploadValidation });
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void updateSubjects_Status(int St_ID, int SiteID, int SubjectID)
        {
            try
            {
                ObjectDB b = new ObjectDB();
                // SubjectID comes before SiteID in this array, the reverse of this method's own
                // parameter order.
                b.executeReq(base.ConnectionString, "", new object[] { "dbo.s_UpdateSubject", St_ID, SubjectID, SiteID });
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void getSiteName()
        {
            try
            {
                // The filter text selects SiteName rows, ordered by IDN descending.
                base.m_ldb = new ListsObjectDB(base.ConnectionString, "dbo.q_SelectValuesbyTestName", "Where Name_Type='SiteName' order By IDN Desc", "", "dt_SiteNames", "", "");
                base.m_ldb.initObjectList();
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void getFilesForUpload()
        {
            try
            {
                // A one-slot parameter array carries only the table name, so the procedure gets no
                // caller values.
                base.m_ldb = new ListsObjectDB(base.ConnectionString, "dbo.sp_helpsubscription", "", "dt_sp_helpsubscription", "", "");
                base.m_ldb.m_objectParam = true;
                base.m_ldb.m_Params = new object[1];
                base.m_ldb.m_Params[0] = "dt_sp_helpsubscription";
                base.m_ldb.initObjectList();
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool insertDiary(DiaryObject diary)
        {
            try
            {
                // An insert sends diary.TID with both diaryTimeText and diaryTimeStamp. Any
                // exception becomes false, so a thrown error and a false result from executeReq
                // look the same to the caller.
                return diary.executeReq(base.ConnectionString, "", new object[] { "dbo.p_AddDiary", diary.TID, this.diaryTimeText(diary), this.diaryTimeStamp(diary), diary.Symptom, diary.Activity });
            }
            catch
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool updateDiary(DiaryObject diary)
        {
            try
            {
                // An update keys on diary.ID and sends only the timestamp, not the time text.
                return diary.executeReq(base.ConnectionString, "", new object[] { "dbo.p_UpdateDiary", diary.ID, this.diaryTimeStamp(diary), diary.Symptom, diary.Activity });
            }
            catch
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isDiaryExist(DiaryObject diary)
        {
            try
            {
                // Existence is checked with the date text from diaryDateText plus RowID, and an
                // exception reads as not existing.
                return diary.isExist(base.ConnectionString, "", new object[] { "dbo.p_getIfDiaryExist", this.diaryDateText(diary), diary.RowID });
            }
            catch
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void searchDiaryObjects(params object[] parameterValues)
        {
            try
            {
                int num2 = 1;
                base.m_ldb = new ListsObjectDB(base.ConnectionString, "temp_helptabledd", "", "temp_spHelptabledd", "", "temp_helptabledd");
                base.m_ldb.m_objectParam = true;
                // With no caller values, m_ldb is still replaced, but m_Params is not assigned and
                // initObjectList is not called.
                if (parameterValues.Length > 0)
                {
                    // The array is one longer than the input, with the table name in slot 0 and
                    // num2 starting at 1. For caller values (a, b) it becomes
                    // {"temp_spHelptabledd", a, b}.
                    base.m_ldb.m_Params = new object[parameterValues.Length + 1];
                    base.m_ldb.m_Params[0] = "temp_spHelptabledd";
                    foreach (object obj3 in parameterValues)
                    {
                        base.m_ldb.m_Params[num2++] = obj3;
                    }
                    base.m_ldb.initObjectList();
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool insertSetupFields(params object[] parameterValues)
        {
            try
            {
                ObjectDB b = new ObjectDB();
                // parameterValues needs at least five entries. Extra entries are ignored, and a
                // shorter array throws, which the catch turns into false.
                return b.executeReq(base.ConnectionString, "", new object[] { "dbo.p_add_PlanField", parameterValues[0], parameterValues[1], parameterValues[2], parameterValues[3], parameterValues[4] });
            }
            catch
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool updateSetupFields(params object[] parameterValues)
        {
            try
            {
                ObjectDB b = new ObjectDB();
                // The same five-argument layout as insertSetupFields, sent to the update
                // procedure.
                return b.executeReq(base.ConnectionString, "", new object[] { "dbo.p_Update_PlanField", parameterValues[0], parameterValues[1], parameterValues[2], parameterValues[3], parameterValues[4] });
            }
            catch
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void searchSetupFields(params object[] parameterValues)
        {
            try
            {
                int num2 = 1;
                // Otherwise built like searchDiaryObjects, with dt_Search_PlanField in slot 0
                // followed by every caller value in order.
                base.m_ldb = new ListsObjectDB(base.ConnectionString, "dbo.p_Search_PlanField", "", "dt_Search_PlanField", "", "@SearchContent", "", 26);
                base.m_ldb.m_objectParam = true;
                if (parameterValues.Length > 0)
                {
                    base.m_ldb.m_Params = new object[parameterValues.Length + 1];
                    base.m_ldb.m_Params[0] = "dt_Search_PlanField";
                    foreach (object obj3 in parameterValues)
                    {
                        base.m_ldb.m_Params[num2++] = obj3;
                    }
                    base.m_ldb.initObjectList();
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }
    }
}
