/*
 * Implements the property, backup, change-log and mapping requests of SQLDataBase on top of the
 * isExist and executeReq calls of the row objects, and loads lists into m_ldb. The four Property
 * members share one int param: a switch picks the SQL text, and then a separate if-chain picks
 * which values of pr to bind. A new kind therefore needs an entry in both places, or it falls back
 * to the Пациенты statement and the last binding branch. Every member here that sends a request
 * catches any exception and reports false, except initProperties, which rethrows. initProperties,
 * searchPatientsUnic and isMapTableEmpty leave their SQL in m_sqlstr and their rows in m_ldb.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Forms;

namespace EvdaTix
{
    /// <summary>
    /// Класс для работы с базой данных
    /// </summary>
    public partial class SQLDataBase : DataBase
    {

        public override bool isPropertyExist(Property pr, int param)
        {
            string sqlstr;
            bool res;
            // Kinds that share a table share a statement: 8, 11 and 13 all check Организации by
            // fld`Название`; 9, 12 and 18 check Контакты; 14 and 19 check Пользователи; 15 and 17
            // check Группы. The values 5, 21 to 25 and any other unlisted value take the default,
            // which is the same statement as 0.
            switch (param)
            {
                case 0:
                    sqlstr = "SELECT * from Пациенты WHERE fld`Номер`=?";
                    break;
                case 1:
                    sqlstr = "SELECT * from Типы WHERE fld`Название`=?";
                    break;
                case 2:
                    sqlstr = "SELECT * from Профили WHERE fld`Ключ`=?";
                    break;
                case 4:
                    sqlstr = "SELECT * from Права WHERE fld`Протокол`=? AND "
                    + "fld`Пользователи_id`=?";
                    break;
                case 3:
                    sqlstr = "SELECT * from Пользователи WHERE fld`ИД`=?";
                    break;
                case 6:
                    sqlstr = "SELECT * from Исполнители WHERE fld`Название`=?";
                    break;
                case 7:
                    sqlstr = "SELECT * from Ключи WHERE fld`Протокол`=? AND "
                    + "fld`Регистрация`=?";
                    break;
                case 8:
                case 11:
                case 13:
                    sqlstr = "SELECT * from Организации WHERE fld`Название`=?";
                    break;
                case 10:
                    sqlstr = "SELECT * from Протоколы WHERE fld`Конфигурация`=? AND "
                    + "fld`Название`=?";
                    break;
                case 9:
                case 18:
                case 12:
                    sqlstr = "SELECT * from Контакты WHERE fld`Пациенты_id`=? AND "
                    + "fld`Номер`=?";
                    break;
                case 14:
                case 19:
                    sqlstr = "SELECT * from Пользователи WHERE fld`Группа`=? AND "
                    + "fld`Нарушения` > 0 AND fld`Страна` = ?";
                    break;
                case 15:
                case 17:
                    sqlstr = "SELECT * from Группы WHERE fld`Ключ`=?";
                    break;
                case 16:
                    sqlstr = "SELECT * from Справочник WHERE fld`Справочник_id`=? AND "
                    + "fld`Содержание`=?";
                    break;
                case 20:
                    sqlstr = "SELECT * from Биоматериалы WHERE fld`Пробирка`=?";
                    break;
                case 26:
                    // Kind 26 gets an empty statement, and that empty text is still handed to
                    // isExist through the final else branch below.
                    sqlstr = "";
                    break;
                default:
                    sqlstr = "SELECT * from Пациенты WHERE fld`Номер`=?";
                    break;
            }
            try
            {
                // The values are chosen apart from the switch. Kind 3 binds getKey and getFieldId.
                // Kind 10 binds pr.Name, two numbers and pr.ID. Kinds 9, 18 and 20 bind pr.ID and
                // getFieldId. The kinds listed next bind getFieldId alone. Everything else (0, 1,
                // 2, 4, 26 and unlisted values) binds pr.ID, getFieldId and pr.Nick.
                if (param == 3)
                {
                    res = pr.isExist(ConnectionString, "", sqlstr, getKey(pr), getFieldId(pr));
                }
                else if (param == 10)
                {
                    // Convert.ToInt32 turns null into 0, but it throws on text that is not a whole
                    // number or that lies outside the Int32 range. The catch below then gives
                    // false, the same answer as a missing row.
                    res = pr.isExist(ConnectionString, "", sqlstr, pr.Name,
                        Convert.ToInt32(getNumber(pr)), Convert.ToInt32(getPatNumber(pr)), pr.ID);
                }
                else if ((param == 20) || (param == 18) ||(param == 9))
                {
                    res = pr.isExist(ConnectionString, "", sqlstr, pr.ID, getFieldId(pr));
                }
                else if ((param == 6) || (param == 7) || (param == 8) || (param == 11) || (param == 12)
                    || (param == 13) || (param == 14) || (param == 16) || (param == 19))
                {
                    res = pr.isExist(ConnectionString, "", sqlstr, getFieldId(pr));
                }
                else if (param == 15)
                {
                    // Kinds 15 and 17 each have their own branch, but they bind the same single
                    // value as the group above.
                    res = pr.isExist(ConnectionString, "", sqlstr, getFieldId(pr));
                }
                else if (param == 17)
                {
                    res = pr.isExist(ConnectionString, "", sqlstr, getFieldId(pr));
                }
                else
                {
                    res = pr.isExist(ConnectionString, "", sqlstr, pr.ID, getFieldId(pr), pr.Nick);
                }
            }
            catch { res = false; }
            // Because any failure, from a helper or from the request, becomes false, a caller
            // cannot tell an error from a row that does not exist.
            return res;
        }

        public override bool updateProperty(Property pr, int param)
        {
            string sqlstr;
            // Only 0 to 4, 6, 7, 8 and 17 have an UPDATE of their own; any other value updates
            // Пациенты with the same statement as 0. Each statement puts where id=? after a CRLF,
            // so the row id is the last placeholder.
            switch (param)
            {
                case 0:
                    sqlstr = "update `Пациенты` set fld`Номер`=?,fld`Фамилия`=?,fld`Имя`=?,fld`Отчество`=?,fld`Дата рождения`=?," +
                    "fld`Место рождения`=?,fld`Пол`=?,fld`Индекс`=?,fld`Округ`=?,fld`Город`=?,fld`Улица`=?,fld`Дом`=?,fld`Корпус`=?," +
                    "fld`Квартира`=?,fld`Город рождения`=?,fld`Удален`=?,fld`Транслит`=?,fld`Дополнительно` = ?,fld`Страна` = ?\r\nwhere id=?";
                    break;
                case 1:
                    sqlstr = "update `Типы` set fld`ID`=?,fld`Название`=?,fld`Тип поля`=?,fld`Формат`=?,fld`Удален`=?,fld`IEMS`=?\r\nwhere id=?";
                    break;
                case 2:
                    sqlstr = "update `Профили` set fld`Ключ`=?,fld`Значение`=?\r\nwhere id=?";
                    break;
                case 3:
                    sqlstr = "update `Пользователи` set fld`ИД`=?,fld`Фамилия`=?,fld`Имя`=?,fld`Отчество`=?,fld`Должность`=?,fld`Организация`=?,fld`Группа`=?,fld`Дней`=?,fld`Удален`=?,fld`Блокирован`=?,fld`Метод идентификации`=?,fld`Нарушения`=?,fld`Страна`=?\r\nwhere id=?";
                    break;
                case 4:
                    sqlstr = "update `Права` set fld`Протокол`=?,fld`Пользователи_id`=?,fld`Смотр`=?,fld`Добав`=?,fld`Корр`=?,fld`Удал`=?,fld`Печать`=?,fld`Эксп`=?,fld`Импорт`=?,fld`Админ`=?,fld`Настройка`=?,fld`СтрМен`=?,fld`СмотрЛог`=?,fld`ОчиствЛог`=?\r\nwhere id=?";
                    break;
                case 6:
                    sqlstr = "update `Исполнители` set fld`Название`=?,fld`Удален`=?\r\nwhere id=?";
                    break;
                case 7:
                    sqlstr = "update `Ключи` set fld`Протокол`=?,fld`Регистрация`=?,fld`Название`=?,fld`Дата регистрации`=?,fld`Владелец`=?,fld`Пользователи регистрации`=?,fld`Период`=?\r\nwhere id=?";
                    break;
                case 8:
                    sqlstr = "update `Организации` set fld`Название`=?,fld`Пациенты_id`=?,fld`Телефон`=?,fld`Удален`=?\r\nwhere id=?";
                    break;
                case 17:
                    sqlstr = "update `Группы` set fld`Ключ`=?,fld`Срок действия`=?\r\nwhere id=?";
                    break;
                default:
                    sqlstr = "update `Пациенты` set fld`Номер`=?,fld`Фамилия`=?,fld`Имя`=?,fld`Отчество`=?,fld`Дата рождения`=?," +
                    "fld`Место рождения`=?,fld`Пол`=?,fld`Индекс`=?,fld`Округ`=?,fld`Город`=?,fld`Улица`=?,fld`Дом`=?,fld`Корпус`=?," +
                    "fld`Квартира`=?,fld`Город рождения`=?,fld`Удален`=?,fld`Транслит`=?,fld`Дополнительно` = ?,fld`Страна` = ?\r\nwhere id=?";
                    break;
            }
            bool res;
            try
            {
                // The values again come from a separate chain. Kind 0 binds getKey, pr.Name and
                // getPatNumber. Kinds 6 and 17 bind pr.ID, getFieldId, pr.Other and getNumber.
                // Kind 7 binds getKey, getFieldId and pr.Other. Kind 8 binds a long list that ends
                // with values read from the contact. Every other kind, including unknown values
                // that reach the Пациенты statement, binds only getKey and getFieldId.
                if (param == 0)
                {
                    res = pr.executeReq(ConnectionString, "", sqlstr, getKey(pr),
                        pr.Name, getPatNumber(pr));
                }
                else if ((param == 6) || (param == 17))
                {
                    res = pr.executeReq(ConnectionString, "", sqlstr, pr.ID, getFieldId(pr),
                    pr.Other, getNumber(pr));
                }
                else if (param == 7)
                {
                    res = pr.executeReq(ConnectionString, "", sqlstr, getKey(pr), getFieldId(pr),
                        pr.Other);
                }
                else if (param == 8)
                {
                    // getContact(pr) is called again for each value. Its result is cast to
                    // ContactInfo only for FirstName, so a non-ContactInfo result throws
                    // InvalidCastException and a null one throws NullReferenceException, and both
                    // end in false. getContactMiddleName is the only call that receives pr.Contact
                    // directly.
                    res = pr.executeReq(ConnectionString, "", sqlstr, getKey(pr), pr.Name,
                        getPatNumber(pr), getDT(pr), pr.Nick, ((ContactInfo)getContact(pr)).FirstName, getContactLastName(getContact(pr)), getContactMiddleName(pr.Contact), getContactDegree(getContact(pr)), getContactPhone(getContact(pr)), getContactEmail(getContact(pr)));
                }
                else
                {
                    res = pr.executeReq(ConnectionString, "", sqlstr, getKey(pr), getFieldId(pr));
                }
            }
            catch { res = false; }
            // res is set by the matching branch or by the catch, so every path returns a value.
            return res;
        }

        public override bool insertProperty(Property pr, int param)
        {
            string sqlstr;
            // The set of tables is the same as in updateProperty, and the default again targets
            // Пациенты. These INSERT column lists name plain backtick-quoted columns without the
            // fld prefix used by the SELECT and UPDATE statements, and none of them includes id.
            switch (param)
            {
                case 0:
                    sqlstr = "insert into `Пациенты` (`Номер`,`Фамилия`,`Имя`,`Отчество`,`Дата рождения`,`Место рождения`,`Пол`,`Индекс`," +
                        "`Округ`,`Город`,`Улица`,`Дом`,`Корпус`,`Квартира`,`Город рождения`,`Удален`,`Транслит`,`Дополнительно`,`Страна`)\r\n" +
                        "values (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
                    break;
                case 1:
                    sqlstr = "insert into `Типы` (`ID`,`Название`,`Тип поля`,`Формат`,`Удален`,`IEMS`)\r\n" +
                        "values (?,?,?,?,?,?)";
                    break;
                case 2:
                    sqlstr = "insert into `Профили` (`Ключ`,`Значение`)\r\n" +
                        "values (?,?)";
                    break;
                case 3:
                    sqlstr = "insert into `Пользователи` (`ИД`,`Фамилия`,`Имя`,`Отчество`,`Должность`,`Организация`,`Группа`,`Дней`," +
                        "`Удален`,`Блокирован`,`Метод идентификации`,`Нарушения`,`Страна`)\r\n" +
                        "values (?,?,?,?,?,?,?,?,?,?,?,?,?)";
                    break;
                case 4:
                    sqlstr = "insert into `Права` (`Протокол`,`Пользователи_id`,`Смотр`,`Добав`,`Корр`,`Удал`,`Печать`,`Эксп`,`Импорт`,`Админ`," +
                        "`Настройка`,`СтрМен`,`СмотрЛог`,`ОчиствЛог`)\r\n" +
                        "values (?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
                    break;
                case 6:
                    sqlstr = "insert into `Исполнители` (`Название`,`Удален`)\r\n" +
                        "values (?,?)";
                    break;
                case 7:
                    sqlstr = "insert into `Ключи` (`Протокол`,`Регистрация`,`Название`,`Дата регистрации`,`Владелец`,`Пользователи регистрации`,`Период`)\r\n" +
                        "values (?,?,?,?,?,?,?)";
                    break;
                case 8:
                    sqlstr = "insert into `Организации` (`Название`,`Пациенты_id`,`Телефон`,`Удален`)\r\n" +
                        "values (?,?,?,?)";
                    break;
                case 17:
                    sqlstr = "insert into `Группы` (`Ключ`,`Срок действия`)\r\n" +
                        "values (?,?)";
                    break;
                default:
                    sqlstr = "insert into `Пациенты` (`Номер`,`Фамилия`,`Имя`,`Отчество`,`Дата рождения`,`Место рождения`,`Пол`,`Индекс`," +
                        "`Округ`,`Город`,`Улица`,`Дом`,`Корпус`,`Квартира`,`Город рождения`,`Удален`,`Транслит`,`Дополнительно`,`Страна`)\r\n" +
                        "values (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
                    break;
            }
            bool res;
            try
            {
                // Kind 0 binds getFieldId, getPatNumber and pr.Nick. Kind 3 binds pr.Name alone.
                // Kinds 6 and 17 bind getKey, pr.Name, pr.Other and getNumber. Kind 7 binds pr.ID,
                // getFieldId and pr.Other. Kind 8 binds a mixed list. Every other kind, including
                // unknown values that insert into Пациенты, binds getFieldId and pr.Nick.
                if (param == 0)
                {
                    res = pr.executeReq(ConnectionString, "", sqlstr, getFieldId(pr),
                        getPatNumber(pr), pr.Nick);
                }
                else if (param == 3)
                {
                    res = pr.executeReq(ConnectionString, "", sqlstr, pr.Name);
                }
                else if ((param == 6) || (param == 17))
                {
                    res = pr.executeReq(ConnectionString, "", sqlstr, getKey(pr), pr.Name,
                        pr.Other, getNumber(pr));
                }
                else if (param == 7)
                {
                    res = pr.executeReq(ConnectionString, "", sqlstr, pr.ID, getFieldId(pr),
                        pr.Other);
                }
                else if (param == 8)
                {
                    // FirstName, Degree and Email are read by casting getContact(pr) to
                    // ContactInfo directly, while the other contact values go through the
                    // getContact helpers. getContactLastName receives pr.Contact. A failed cast or
                    // a null contact jumps to the catch and gives false.
                    res = pr.executeReq(ConnectionString, "", sqlstr, getKey(pr), pr.Name,
                        getPatNumber(pr), getDT(pr), getNumber(pr), ((ContactInfo)getContact(pr)).FirstName, getContactLastName(pr.Contact), getContactMiddleName(getContact(pr)), ((ContactInfo)getContact(pr)).Degree, getContactPhone(getContact(pr)), ((ContactInfo)getContact(pr)).Email);
                }
                else
                {
                    res = pr.executeReq(ConnectionString, "", sqlstr, getFieldId(pr), pr.Nick);
                }
            }
            catch
            {
                // The catch returns at once instead of setting res, but the result is the same
                // false.
                return false;
            }
            return res;
        }

        public override bool deleteProperty(Property pr, int param)
        {
            string sqlstr;
            // Every statement deletes by id=?, and the one value bound for every kind is
            // getKey(pr), so the key must be the row id in the table chosen here. Kinds 9 and 18
            // share Контакты; 22, 23 and 24 have tables of their own. Any other value, including
            // 5, 11 to 16, 19 and 21, deletes from Пациенты.
            switch (param)
            {
                case 0:
                    sqlstr = "DELETE from Пациенты WHERE id=?";
                    break;
                case 1:
                    sqlstr = "DELETE from Типы WHERE id=?";
                    break;
                case 2:
                    sqlstr = "DELETE from Профили WHERE id=?";
                    break;
                case 3:
                    sqlstr = "DELETE from Пользователи WHERE id=?";
                    break;
                case 4:
                    sqlstr = "DELETE from Права WHERE id=?";
                    break;
                case 6:
                    sqlstr = "DELETE from Исполнители WHERE id=?";
                    break;
                case 7:
                    sqlstr = "DELETE from Ключи WHERE id=?";
                    break;
                case 8:
                    sqlstr = "DELETE from Организации WHERE id=?";
                    break;
                case 9:
                case 18:
                    sqlstr = "DELETE from Контакты WHERE id=?";
                    break;
                case 10:
                    sqlstr = "DELETE from Программы WHERE id=?";
                    break;
                case 17:
                    sqlstr = "DELETE from Группы WHERE id=?";
                    break;
                case 20:
                    sqlstr = "DELETE from Биоматериалы WHERE id=?";
                    break;
                case 22:
                    sqlstr = "DELETE from ДанныедляСпр WHERE id=?";
                    break;
                case 23:
                    sqlstr = "DELETE from Регионы WHERE id=?";
                    break;
                case 24:
                    sqlstr = "DELETE from Дополнительно WHERE id=?";
                    break;
                default:
                    sqlstr = "DELETE from Пациенты WHERE id=?";
                    break;
            }
            bool res;
            try
            {
                res = pr.executeReq(ConnectionString, "", sqlstr, getKey(pr));
            }
            catch { res = false; }
            return res;
        }

        public override void initProperties(int param, string sqlstr, bool distinct)
        {
            string fields, tbl;
            fields = "*";
            tbl = "";
            // Unlike the bool members, this method lets exceptions reach the caller. A null
            // sqlstr, for example, throws NullReferenceException at Equals.
            try
            {
                // Before this call, fields is * and tbl is empty. getPropertyParams receives both
                // by ref and can replace either one for the given param.
                getPropertyParams(param, ref tbl, ref fields);
                // An empty sqlstr lists the whole table, with DISTINCT when it is asked for.
                // Otherwise sqlstr is pasted after WHERE as raw SQL with its values written in,
                // and distinct is ignored. For example, sqlstr fldID > 5 gives SELECT <fields>
                // FROM <tbl> WHERE fldID > 5 ORDER BY fldID.
                if (sqlstr.Equals(""))
                {
                    if (distinct)
                    {
                        m_sqlstr = "SELECT DISTINCT " + fields;
                    }
                    else
                    {
                        m_sqlstr = "SELECT " + fields;
                    }
                    // Both branches sort by fldID, so every table that getPropertyParams can
                    // return needs that column, or the query fails and the exception goes to the
                    // caller.
                    m_sqlstr += " FROM " + tbl + " ORDER BY fldID";
                    m_ldb = new ListsObjectDB(ConnectionString, tbl, m_sqlstr, "", fields,
                        "");
                }
                else
                {
                    m_sqlstr = "SELECT " + fields + " FROM " + tbl + " WHERE " + sqlstr + " ORDER BY fldID";
                    m_ldb = new ListsObjectDB(ConnectionString, tbl, m_sqlstr, "", fields,
                        "");
                }
                if (!m_sqlstr.Equals(""))
                {
                    m_ldb.initObjectList();
                }
            }
            catch (Exception exc) { throw exc; }
        }

        public override bool searchPatientsUnic(string sqlstr)
        {
            try
            {
                // sqlstr is a raw WHERE condition, as in initProperties, and it is not escaped
                // here. A null or malformed condition ends in the catch and gives false.
                m_sqlstr = "SELECT * FROM Пациенты WHERE " + sqlstr + " ORDER BY fldID";
                m_ldb = new ListsObjectDB(ConnectionString, "Пациенты", m_sqlstr, "", "", "id");
                // The list is given the object name "id" and is loaded by initPatientsSearch
                // rather than by initObjectList, and that call's bool is the result.
                return initPatientsSearch(m_ldb);
            }
            catch { return false; }
        }

        public override bool isBackupExist(Backup back)
        {
            try
            {
                // Matches Архив rows on fld`Название`, binding getKey(back) and getFieldId(back).
                // Any exception reads as "no such backup".
                return back.isExist(ConnectionString, "", "SELECT * from Архив WHERE fld`Название`=?",
                    getKey(back), getFieldId(back));
            }
            catch { return false; }
        }

        public override bool updateBackup(Backup back)
        {
            try
            {
                // Rewrites the name and the Описание of row back.ID; the path and the date stored
                // at insert time are left as they are.
                return back.executeReq(ConnectionString, "", "update `Архив` set fld`Название`=?,fld`Описание`=?\r\nwhere id=?",
                    getKey(back), back.Remark, back.ID);
            }
            catch { return false; }
        }

        public override bool insertBackup(Backup back)
        {
            try
            {
                // The stored date is DateTime.Now in local time when the call runs, not a value
                // carried by back. Путь comes from back.Path, and Описание from back.Remark.
                return back.executeReq(ConnectionString, "", "insert into `Архив` (`Название`,`Путь`,`Дата`,`Описание`)\r\n" + "values (?,?,?,?)",
                getFieldId(back), back.Path, DateTime.Now, back.Remark);
            }
            catch { return false; }
        }

        public override bool deleteBackup(Backup back)
        {
            try
            {
                // Deletes by back.ID only, so a Backup whose ID was never set matches whatever row
                // has that default id.
                return back.executeReq(ConnectionString, "", "DELETE from Архив WHERE id=?",
                back.ID);
            }
            catch { return false; }
        }

        public override bool isChangeExist(DBChanges ch)
        {
            try
            {
                // A change is identified by GUIDStr in fldDBGUI, not by id. insertChange writes
                // the same GUIDStr into DBGUI, so a change inserted earlier is found here.
                return ch.isExist(ConnectionString, "", "SELECT * from Обновления WHERE fldDBGUI=?", ch.GUIDStr);
            }
            catch { return false; }
        }

        public override bool insertChange(DBChanges ch)
        {
            try
            {
                // getChangesSt(ch) supplies the Обновления value here and in updateChange alike,
                // so the two methods store it the same way.
                return ch.executeReq(ConnectionString, "", "insert into `Обновления` (`DBGUI`,`Обновления`)\r\n" + "values (?,?)",
                ch.GUIDStr, getChangesSt(ch));
            }
            catch { return false; }
        }

        public override bool updateChange(DBChanges ch)
        {
            try
            {
                // Both DBGUI and Обновления of row ch.ID are rewritten, so this call can also
                // change the GUID that isChangeExist looks for.
                return ch.executeReq(ConnectionString, "", "update `Обновления` set fld`DBGUI`=?,fld`Обновления`=?\r\nwhere id=?",
                ch.GUIDStr, getChangesSt(ch), ch.ID);
            }
            catch { return false; }
        }

        public override bool updateTestsUploadStatus(int TID, int status)
        {
            return false;
        }

        public override bool isMapTableEmpty()
        {
            bool res;
            try
            {
                // Every row of t_Tables is loaded just to count it. The result is true only when
                // the count is zero.
                m_sqlstr = "SELECT * FROM t_Tables ORDER BY id";
                m_ldb = new ListsObjectDB(ConnectionString, "t_Tables", m_sqlstr, "", "*", "");
                m_ldb.initObjectList();
                if (m_ldb.objectCount() == 0) { return true; } else { return false; }
            }
            catch { res = false; }
            return res;
        }

        public override bool insertMappingObject(Map_External mobj)
        {
            string fldstr = "", sqlstr = "";
            try
            {
                // sqlstr is filled only when both the field index and the sub-field index are
                // above zero. string.Format puts getPlantID(mobj) in place of {0}, the table name.
                if ((mobj.m_MpDataSubField_index > 0) && (mobj.m_MpDataField_index > 0))
                {
                    sqlstr = string.Format("insert into `{0}` (PlantID,TCode,c_index,s_index,Description,FieldName,Description2,Out) values (?,?,?,?,?,?,?,?)", getPlantID(mobj), mobj.m_MpDataField_index, mobj.m_MpDataSubField_index);
                }
                // fldstr depends only on the field index being above zero; otherwise it stays an
                // empty string.
                if (mobj.m_MpDataField_index > 0)
                {
                    fldstr = string.Format(" AND c_index = {0}", getPlantID(mobj), mobj.m_MpDataField_index);
                }
                // The method's result is whatever mobj.executeReq returns for this Mapping insert,
                // or false if any call in the try throws.
                return mobj.executeReq(ConnectionString, "", "insert into `Mapping` (PlantID,Direction,Version,TableName,TCode,c_index,s_index,Description,FieldName,Description2,seg_type,seg_field)\r\nvalues (?,?,?,?,?,?,?,?,?,?,?,?)",
                getDirection(mobj), getPlantID(mobj), fldstr, sqlstr, getTableName(mobj),
                mobj.FieldName, mobj.Description, mobj.ORUField);
            }
            catch { return false; }
        }
    }
}
