/*
 * Fills a jagged message table from database lookups: for every named segment and every item
 * position, it reads matching xset rows, then the message rows tied to each, and writes the
 * resulting strings into Message and the segment names into segNamesOut. Message rows whose
 * looked-up entry carries a bracketed index such as "[2]" are gathered into slots by that index
 * and joined with underscores. Each query goes through a ListsObjectDB built from ConnectionString
 * and a formatted SQL string, and Initialize() runs before its m_List is read. The instance field
 * m_ldb is replaced at each position, so after the call it holds the last xset result.
 */
namespace EvdaTix
{
    using System;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Windows.Forms;

    public partial class SQLDataBase : DataBase
    {
        /// <summary>
        /// inintailize message
        /// </summary>
        /// <param name="Message">[out] datafile by parse</param>
        /// <param name="segNames">message name list</param>
        /// <param name="segNamesOut">[out] segment list</param>
        /// <param name="segmentNum">segment size</param>
        /// <param name="messID">[in] message id</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool initMessageArraylist(string[][] Message, string[] segNames, string[] segNamesOut, Int32 segmentNum, Int32 messID)
        {
            // These locals live for the whole call, so strTemp, strTimeUnit and arrStr keep their
            // last values between segments, positions and xset rows. For example, when the s_pos
            // lookup below returns no row, the switch runs on the strTemp from an earlier row, or
            // on the empty string at first.
            string strTimeUnit = "";
            string strTemp = "";
            string strItem = "";
            string strQuery = "";
            string strDcdDateTime = "";
            string strSQL; // sql query
            string[] arrStr = null; // Temp Data Array
            ListsObjectDB ldbItem = null;
            ListsObjectDB ldbMessage = null;
            try
            {
                // db is a working variable; it is overwritten by the first row of later lookups.
                ObjectDB db = new ObjectDB("", "");
                db.initDB(this.ConnectionString);
                // message count
                for (int i = 0; i < segmentNum; i++)
                {
                    #region 일단 메세지 요소를 받음

                    // 세그먼트 이름이 있다.
                    if (segNames[i] != null)
                    {
                        // 세그먼트의 요소중
                        int iMessageItemCount = 0;
                        // Each element of Message[i] is one item position; the database stores
                        // positions from 1, so iMessageItemCount + 1 is used in every query below.
                        int iMessageLength = Message[i].Length;
                        int iItemID = -1;
                        // 요소갯수만큼 루프돌림
                        for (; iMessageItemCount < iMessageLength; iMessageItemCount++)
                        {
                            // This xset lookup filters on message_id 1 rather than messID, while
                            // the message queries further down use messID.
                            strSQL = string.Format("SELECT * FROM xset WHERE type = '{0}' and pos = {1} and message_id={2} order by pos, s_pos, type, name", segNames[i], iMessageItemCount + 1, 1);
                            // The result replaces the instance field m_ldb, so each position
                            // discards the previous position's xset list.
                            this.m_ldb = new ListsObjectDB(this.ConnectionString, "Table", strSQL, string.Empty, "pos", string.Empty);
                            this.m_ldb.Initialize();
                            // xset에 pos 가 파싱한 메세지 조건에 맞다.
                            if (this.m_ldb.m_List.Count() > 0)
                            {
                                // These are scoped to one position: arrsetStr collects indexed
                                // parts per message row and is shared by all xset rows of this
                                // position.
                                Int32 maxSet = 0;
                                Int32 setIndex = -1;
                                string[][] arrsetStr = null;
                                // 각각의 xset에 대해 xset size 를 구해옴.
                                foreach (ObjectDB xsetDB in this.m_ldb.m_List)
                                {
                                    // A null row ends the whole method with false, leaving any
                                    // entries already written to Message and segNamesOut in place.
                                    if (xsetDB == null)
                                    {
                                        return false;
                                    }

                                    // TrimEnd with an empty array removes trailing white space;
                                    // xset rows whose name is then empty are skipped.
                                    xsetDB.Name = xsetDB.Name.TrimEnd(new char[0]);
                                    if (!xsetDB.Name.Equals(string.Empty))
                                    {
                                        strTimeUnit = xsetDB.Name;
                                        // Finds the xset rows whose s_pos equals this xset name;
                                        // the first row's name becomes strTemp, the unit that
                                        // picks the query and is matched against message names
                                        // below.
                                        strSQL = string.Format("SELECT * FROM xset WHERE s_pos='{0}' and type='{1}' and pos = {2} order by name", strTimeUnit, segNames[i], iMessageItemCount + 1);
                                        ldbItem = new ListsObjectDB(this.ConnectionString, "Table", strSQL, string.Empty, "max", string.Empty);
                                        ldbItem.Initialize();
                                        if (ldbItem.m_List.Count() > 0)
                                        {
                                            db = ldbItem.m_List.First();
                                            if (db == null)
                                            {
                                                return false;
                                            }
                                            db.Name = db.Name.TrimEnd(new char[0]);
                                            if (db.Name.Equals(string.Empty))
                                            {
                                                // An empty name skips this xset row entirely, so no
                                                // message rows are read for it.
                                                continue;
                                            }

                                            strTemp = db.Name;
                                        }

                                        // Every query fills the same placeholders: {0} xset name,
                                        // {1} 1-based position, {2} segment name, {3} messID.
                                        switch (strTemp)
                                        {
                                            case "Year":
                                                {
                                                    // Year matches names that start with the segment
                                                    // name or equal the xset name; with segment "DT",
                                                    // "DT01" matches but "XDT" does not.
                                                    strQuery = "select * from message where message_id={3} and xsetname=\"{0}\" and position={1} and name!=\"\" and (name like \"{2}%\" or name like \"{0}\") order by name";
                                                    break;
                                                }
                                            case "Month":
                                                {
                                                    // The other units and the default match the segment
                                                    // name or the xset name anywhere inside the name.
                                                    strQuery = "select * from message where message_id={3} and xsetname=\"{0}\" and position={1} and name!=\"\" and (name like \"%{2}%\" or name like \"%{0}%\") order by name";
                                                    break;
                                                }
                                            case "Day":
                                                {
                                                    strQuery = "select * from message where message_id={3} and xsetname=\"{0}\" and position={1} and name!=\"\" and (name like \"%{2}%\" or name like \"%{0}%\") order by name";
                                                    break;
                                                }
                                            case "Hour":
                                                {
                                                    strQuery = "select * from message where message_id={3} and xsetname=\"{0}\" and position={1} and name!=\"\" and (name like \"%{2}%\" or name like \"%{0}%\") order by name";
                                                    break;
                                                }
                                            case "Min":
                                                {
                                                    strQuery = "select * from message where message_id={3} and xsetname=\"{0}\" and position={1} and name!=\"\" and (name like \"%{2}%\" or name like \"%{0}%\") order by name";
                                                    break;
                                                }
                                            case "Sec":
                                                {
                                                    strQuery = "select * from message where message_id={3} and xsetname=\"{0}\" and position={1} and name!=\"\" and (name like \"%{2}%\" or name like \"%{0}%\") order by name";
                                                    break;
                                                }
                                            default:
                                                {  // 고정값
                                                    strQuery = "select * from message where message_id={3} and xsetname=\"{0}\" and position={1} and name!=\"\" and (name like \"%{2}%\" or name like \"%{0}%\") order by name";
                                                    break;
                                                }
                                        }

                                        strSQL = string.Format(strQuery, xsetDB.Name, iMessageItemCount + 1, segNames[i], messID);
                                        // strTemp is passed as the table name and strTimeUnit as
                                        // the key column for this list.
                                        ldbMessage = new ListsObjectDB(this.ConnectionString, strTemp, strSQL, string.Empty, strTimeUnit, string.Empty);
                                        ldbMessage.Initialize();
                                        if (ldbMessage.m_List.Count() == 0)
                                        {
                                            // With no message rows, a one-slot array holding null
                                            // is kept, so the write-back below changes nothing for
                                            // it unless arrsetStr supplies parts.
                                            arrStr = new string[1];
                                        }
                                        else
                                        {
                                            arrStr = new string[ldbMessage.m_List.Count()];
                                            // iIndex pairs each message row with the same row in
                                            // arrStr and arrsetStr.
                                            Int32 iIndex = -1; // xset 의 index     [index] = message index
                                            foreach (ObjectDB msgDB in ldbMessage.m_List)
                                            {
                                                if (msgDB == null)
                                                {
                                                    return false;
                                                }

                                                iIndex++;
                                                // The raw message name is the default output for
                                                // this row; it is cleared below once it has been
                                                // moved into an indexed slot.
                                                arrStr[iIndex] = msgDB.Name;
                                                // 해당 xset에 해당 되는 모든 string을 검색
                                                strSQL = string.Format("select * from message where position={0} and message_id={3} and Xsetname=\"{1}\" and name=\"{2}\" order by message", iMessageItemCount + 1, strTimeUnit, strTemp, messID);
                                                ldbItem = new ListsObjectDB(this.ConnectionString, "Table", strSQL, string.Empty, "message", string.Empty);
                                                ldbItem.Initialize();
                                                if (ldbItem.m_List.Count() <= 0)
                                                {
                                                    continue;
                                                }

                                                db = ldbItem.m_List.First();
                                                if (db == null)
                                                {
                                                    return false;
                                                }

                                                db.Name = db.Name.TrimEnd(new char[0]);
                                                if (db.Name.Equals(string.Empty))
                                                {
                                                    continue;
                                                }

                                                // 해당 xset의 값
                                                strItem = db.Name;
                                                // A '[' marks an indexed entry; without it the row
                                                // keeps its raw name in arrStr.
                                                setIndex = strItem.IndexOf("[");
                                                // setindex는 message block의 표현 [ ~~ ] 와 같다 만약 저것이 있다면 Message basded
                                                if (setIndex < 0)
                                                {
                                                    continue;
                                                }

                                                // message base
                                                // index parsing
                                                iItemID = Convert.ToInt32(strItem.Substring(setIndex + 1).Split(']')[0]);
                                                // The index is the text between '[' and the next
                                                // ']', so "Hour[3]" gives 3; non-numeric text makes
                                                // Convert.ToInt32 throw, which leaves through the
                                                // catch below. Indexes outside 1 to 10 are skipped.
                                                if (iItemID <= 0)
                                                {
                                                    continue;
                                                }

                                                // 만약 최대 갯수를 초과하는 setindex 라면
                                                if (iItemID > 10)
                                                {
                                                    continue;
                                                }

                                                // The parts table has one row per message row and is
                                                // rebuilt, dropping earlier parts, when its row
                                                // count no longer matches this message count. Rows
                                                // start with iItemID slots and grow when a larger
                                                // index appears.
                                                if (arrsetStr == null || arrsetStr.Length != ldbMessage.m_List.Count())
                                                {
                                                    arrsetStr = new string[ldbMessage.m_List.Count()][];
                                                    for (Int32 j = 0; j < ldbMessage.m_List.Count(); j++)
                                                    {
                                                        arrsetStr[j] = new string[iItemID];
                                                    }
                                                }

                                                if (arrsetStr[iIndex].Length < iItemID)
                                                {
                                                    Array.Resize(ref arrsetStr[iIndex], iItemID);
                                                }

                                                // Index n fills slot n-1; with index 2 the trimmed
                                                // name goes to arrsetStr[iIndex][1], and
                                                // arrStr[iIndex] becomes empty so the joined parts
                                                // replace it.
                                                arrsetStr[iIndex][iItemID - 1] = arrStr[iIndex].TrimEnd(new char[0]);
                                                arrStr[iIndex] = string.Empty;
                                            }
                                        }
                                    }
                                }

                                // Write-back uses the arrStr last assigned, which may come from an
                                // earlier position if no xset row here reached the message lookup.
                                if (arrStr != null)
                                {
                                    for (Int32 j = 0; j < arrStr.Length; j++)
                                    {
                                        if (arrsetStr != null)
                                        {
                                            // While arrsetStr is null, maxSet stays 0 and no join
                                            // happens, so arrStr[j] is written as it is.
                                            maxSet = arrsetStr[j].Count();
                                        }

                                        for (Int32 k = 0; k < maxSet; k++)
                                        {
                                            // Parts are joined in index order with underscores; a
                                            // missing part adds nothing, so slots ["2020", null,
                                            // "05"] give "2020__05".
                                            strDcdDateTime += arrsetStr[j][k];
                                            if (k < maxSet - 1)
                                            {
                                                strDcdDateTime += "_";
                                            }
                                        }

                                        if (!strDcdDateTime.Equals(string.Empty))
                                        {
                                            arrStr[j] = strDcdDateTime;
                                        }

                                        if (arrStr[j] != null)
                                        {
                                            arrStr[j] = arrStr[j].TrimEnd(new char[0]);
                                            // Message row j goes to segment i + j at the same
                                            // position, so Message and segNamesOut need at least i
                                            // + arrStr.Length rows; segNamesOut records the source
                                            // segment name for each row written.
                                            Message[i + j][iMessageItemCount] = arrStr[j];
                                            segNamesOut[i + j] = segNames[i];
                                        }
                                        // Resets the join buffer so the next row starts empty.
                                        strDcdDateTime = string.Empty;
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }
            }
            catch (Exception exp)
            {
                // Any exception, including SQL and index-parse errors, reaches the caller instead
                // of a false result.
                throw exp;
            }

            // true means every segment was processed; false comes only from a null row in a
            // lookup.
            return true;
        }
    }
}
