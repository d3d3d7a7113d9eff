/*
 * Reads and edits single tables stored as XML files, with each call naming its target by a dotted
 * path of table file, row and field. Each method except the error getter builds a fresh DataTable
 * and loads "<table>.xml" into it. Row-level calls then find the row by key, and edits write the
 * whole table back with its schema before returning. No table is kept between calls, so each call
 * sees the file as the previous call left it. The only shared state is the last error text; the
 * typed readers hand results back through ref parameters and report success as a bool.
 */
using System.Data;
using System.Collections.Generic;

namespace DatabaseRW
{
    /// <summary>
    /// Coarse type tags returned by GetType; DataNone covers a missing file or field and any column
    /// type other than Double, Int32, Int64 or String.
    /// </summary>
    public enum DataType { DataNone = 0, DataString = 1, DataDouble = 2, DataInteger = 3 };
    

    public class DatabaseXML
    {
        /// <summary>
        /// Written by each failing call and never reset on success, so it may still hold an earlier
        /// call's message; read it only right after a call reports failure.
        /// </summary>
        private string lastError = "";

        public string GetLastError()
        {
            return lastError;
        }

        /// <summary>
        /// The argument is "table.row.field"; the last two dot parts are row and field, so the
        /// table path may hold dots. A string with fewer than two dot parts throws before the try.
        /// The row part is read but not used.
        /// </summary>
        public DataType GetType(string Db_Record_Field_Name)
        {
             // Loading into an empty DataTable relies on the file carrying its own schema, which
             // the setters keep by writing with XmlWriteMode.WriteSchema; a file without one makes
             // ReadXml throw into the catch below.
             DataTable DbTable = new DataTable();
             
             char[] splitters = { '.' };
             string[] nameParts = Db_Record_Field_Name.Split(splitters);

             // Example: "Projects\A\Database\items.sword.Damage" splits into three parts, so
             // DbName is "Projects\A\Database\items", RecordName "sword" and fieldName "Damage";
             // for "a.b.sword.Damage" DbName is "a.b".
             string DbName = string.Join(".", nameParts, 0, nameParts.Length - 2);
             string RecordName = nameParts[nameParts.Length - 2];
             string fieldName = nameParts[nameParts.Length - 1];

             DataType dataType = DataType.DataNone;
             System.Type type = null;
             try
             {
                 DbTable.ReadXml(DbName + ".xml");

                 // The column indexer returns null rather than throwing for an unknown name, so
                 // this branch, not the catch, reports a missing field.
                 DataColumn collumn = DbTable.Columns[fieldName];
                 if (collumn != null)
                 {
                     type = collumn.DataType;
                 }
                 else
                 {
                     lastError = "missing field : \"" + fieldName + "\"";
                 }

             }
             catch (System.Exception ex)
             {
                 // Any exception from ReadXml ends here, so a malformed file or one without a
                 // schema is reported the same way as an absent one.
                 lastError = "missing file : \"" + DbName + ".xml" + "\"";
             }

             if (type != null)
             {
                 // Matches on the CLR type's short name: Int32 and Int64 columns both become
                 // DataInteger, and anything else, such as a Boolean column, leaves DataNone
                 // without setting lastError.
                 switch (type.Name)
                 {
                    case "Double":
                         dataType = DataType.DataDouble;
                         break;

                     case "Int32":
                         dataType = DataType.DataInteger;
                         break;

                     case "Int64":
                         dataType = DataType.DataInteger;
                         break;

                     case "String":
                         dataType = DataType.DataString;
                         break;
                 }
             }

             return dataType;
        }

        public bool GetDouble(string Db_Record_Field_Name, ref double value)
        {
            DataTable DbTable = new DataTable();

            char[] splitters = { '.' };
            string[] nameParts = Db_Record_Field_Name.Split(splitters);

            string DbName = string.Join(".", nameParts, 0, nameParts.Length - 2);
            string RecordName = nameParts[nameParts.Length - 2];
            string fieldName = nameParts[nameParts.Length - 1];
            // Set true only once the value is stored; each failure path leaves it false, writes
            // lastError, and leaves the caller's value as it was passed.
            bool retVal = false;
            try
            {
                DbTable.ReadXml(DbName + ".xml");

                // Rows.Find searches the primary key held in the file's schema; a table without
                // one makes Find throw, and the outer catch then reports a missing file.
                DataRow DbRecord = DbTable.Rows.Find(RecordName);

                if (DbRecord != null)
                {
                    try
                    {
                        // The string indexer throws when the column does not exist, sending
                        // control to the inner catch; a stored null comes back as DBNull, not
                        // null, so "DBNull" ends up in lastError.
                        var fetchedValue = DbRecord[fieldName];
                        
                        // The exact runtime type is required: an Int32 or String value in the
                        // field is refused rather than converted.
                        if (fetchedValue!=null && fetchedValue.GetType().Name.CompareTo("Double") == 0 )
                        {
                            value = (double)DbRecord[fieldName];
                            retVal = true;
                        }
                        else
                        {
                            lastError = "type of : \"" + fieldName + "\" is : " + fetchedValue.GetType().Name;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Reached for an unknown column, and for any other exception thrown inside
                        // the inner try.
                        lastError = "missing field : \"" + fieldName + "\"";
                    }
                }
                else
                {
                    lastError = "missing row : \"" + RecordName + "\"";
                }

            }
            catch (System.Exception ex)
            {
                lastError = "missing file : \"" + DbName + ".xml" + "\"";
            }

            return retVal;
        }

        public bool GetInteger(string Db_Record_Field_Name, ref int value)
        {
            DataTable DbTable = new DataTable();

            char[] splitters = { '.' };
            string[] nameParts = Db_Record_Field_Name.Split(splitters);

            string DbName = string.Join(".", nameParts, 0, nameParts.Length - 2);
            string RecordName = nameParts[nameParts.Length - 2];
            string fieldName = nameParts[nameParts.Length - 1];
            bool retVal = false;
            try
            {
                DbTable.ReadXml(DbName + ".xml");

                DataRow DbRecord = DbTable.Rows.Find(RecordName);

                if (DbRecord != null)
                {
                    try
                    {
                        var fetchedValue = DbRecord[fieldName];
                        
                        // Both 64-bit and 32-bit columns are accepted; a 64-bit value such as
                        // 3000000000 is above int.MaxValue (2147483647), so it fails the range
                        // check and retVal stays false.
                        if (fetchedValue != null && fetchedValue.GetType().Name.CompareTo("Int64") == 0)
                        {
                            long longValue = (long)DbRecord[fieldName];
                            // A value outside the int range is refused with its type in
                            // lastError, set by the check below.
                            if (longValue >= int.MinValue && longValue <= int.MaxValue)
                            {
                                value = (int)longValue;
                                retVal = true;
                            }
                        }
                        else
                        {
                            lastError = "type of : \"" + fieldName + "\" is : " + fetchedValue.GetType().Name;
                        }

                        // A value already stored as Int32 needs no range check and is copied
                        // directly.
                        if(fetchedValue!=null && fetchedValue.GetType().Name.CompareTo("Int32") == 0 )
                        {
                            value = (int)DbRecord[fieldName];
                            retVal = true;
                        }
                        else
                        {
                            lastError = "type of : \"" + fieldName + "\" is : " + fetchedValue.GetType().Name;
                        }

                    }
                    catch (System.Exception ex)
                    {
                        lastError = "missing field : \"" + fieldName + "\"";
                    }
                }
                else
                {
                    lastError = "missing row : \"" + RecordName + "\"";
                }

            }
            catch (System.Exception ex)
            {
                lastError = "missing file : \"" + DbName + ".xml" + "\"";
            }
            return retVal;
        }

        public bool GetString(string Db_Record_Field_Name, ref string value)
        {
            DataTable DbTable = new DataTable();
            char[] splitters = { '.' };
            string[] nameParts = Db_Record_Field_Name.Split(splitters);

            string DbName = string.Join(".", nameParts, 0, nameParts.Length - 2);
            string RecordName = nameParts[nameParts.Length - 2];
            string fieldName = nameParts[nameParts.Length - 1];
            bool retVal = false;
            try
            {
                DbTable.ReadXml(DbName + ".xml");

                DataRow DbRecord = DbTable.Rows.Find(RecordName);

                if (DbRecord != null)
                {
                    try
                    {
                        var fetchedValue = DbRecord[fieldName];
                        
                        // Only a real string passes; a numeric field is not formatted to text, so
                        // GetString returns false for it.
                        if (fetchedValue != null && fetchedValue.GetType().Name.CompareTo("String") == 0)
                        {
                            value = (string)DbRecord[fieldName];
                            retVal = true;
                        }
                        else
                        {
                            lastError = "type of : \"" + fieldName + "\" is : " + fetchedValue.GetType().Name;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        lastError = "missing field : \"" + fieldName + "\"";
                    }
                }
                else
                {
                    lastError = "missing row : \"" + RecordName + "\"";
                }

            }
            catch (System.Exception ex)
            {
                lastError = "missing file : \"" + DbName + ".xml" + "\"";
            }
            return retVal;
        }


        public bool SetDouble(string Db_Record_Field_Name, double value)
        {
            DataTable DbTable = new DataTable();

            char[] splitters = { '.' };
            string[] nameParts = Db_Record_Field_Name.Split(splitters);

            string DbName = string.Join(".", nameParts, 0, nameParts.Length - 2);
            string RecordName = nameParts[nameParts.Length - 2];
            string fieldName = nameParts[nameParts.Length - 1];
            bool retVal = false;

            try
            {
                DbTable.ReadXml(DbName + ".xml");

                DataRow DbRecord = DbTable.Rows.Find(RecordName);

                if (DbRecord != null)
                {
                    try
                    {
                        // Reading the field before writing makes an unknown column throw here into
                        // the catch below, so nothing is saved for a bad field name.
                        var fetchedValue = DbRecord[fieldName];

                        if (fetchedValue != null)
                        {
                            // SetField stores the double through the column; a value the column
                            // cannot take throws into the same catch, which then reports it as a
                            // missing field.
                            DbRecord.SetField<double>(fieldName, value);
                            // AcceptChanges commits the edit in memory, then WriteXml overwrites
                            // the source file with all rows plus the schema, keeping the column
                            // types and key that the next ReadXml and Find need.
                            DbTable.AcceptChanges();
                            DbTable.WriteXml(DbName + ".xml", XmlWriteMode.WriteSchema);
                            retVal = true;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        lastError = "missing field : \"" + fieldName + "\"";
                    }
                }
                else
                {
                    lastError = "missing row : \"" + RecordName + "\"";
                }

            }
            catch (System.Exception ex)
            {
                lastError = "missing file : \"" + DbName + ".xml" + "\"";
            }

            return retVal;
        }

        public bool SetInteger(string Db_Record_Field_Name, int value)
        {
            DataTable DbTable = new DataTable();

            char[] splitters = { '.' };
            string[] nameParts = Db_Record_Field_Name.Split(splitters);

            string DbName = string.Join(".", nameParts, 0, nameParts.Length - 2);
            string RecordName = nameParts[nameParts.Length - 2];
            string fieldName = nameParts[nameParts.Length - 1];
            bool retVal = false;

            try
            {
                DbTable.ReadXml(DbName + ".xml");

                DataRow DbRecord = DbTable.Rows.Find(RecordName);

                if (DbRecord != null)
                {
                    try
                    {
                        var fetchedValue = DbRecord[fieldName];

                        if (fetchedValue!=null)
                        {
                            // Same read, write and save sequence as SetDouble, storing an int; the
                            // whole table file is rewritten for this one field.
                            DbRecord.SetField<int>(fieldName, value);
                            DbTable.AcceptChanges();
                            DbTable.WriteXml(DbName + ".xml", XmlWriteMode.WriteSchema);
                            retVal = true;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        lastError = "missing field : \"" + fieldName + "\"";
                    }
                }
                else
                {
                    lastError = "missing row : \"" + RecordName + "\"";
                }

            }
            catch (System.Exception ex)
            {
                lastError = "missing file : \"" + DbName + ".xml" + "\"";
            }
            return retVal;
        }


        public bool SetString(string Db_Record_Field_Name, string value)
        {
            DataTable DbTable = new DataTable();

            char[] splitters = { '.' };
            string[] nameParts = Db_Record_Field_Name.Split(splitters);

            string DbName = string.Join(".", nameParts, 0, nameParts.Length - 2);
            string RecordName = nameParts[nameParts.Length - 2];
            string fieldName = nameParts[nameParts.Length - 1];
            bool retVal = false;
            try
            {
                DbTable.ReadXml(DbName + ".xml");

                DataRow DbRecord = DbTable.Rows.Find(RecordName);

                if (DbRecord != null)
                {
                    try
                    {
                        var fetchedValue = DbRecord[fieldName];
                        
                        if (fetchedValue != null)
                        {
                            // Text is handed to the column as is, and the column converts it where
                            // it can; text it cannot take, such as "abc" for a Double column,
                            // throws into the catch and the file is left unchanged.
                            DbRecord.SetField<string>(fieldName,value);
                            DbTable.AcceptChanges();
                            DbTable.WriteXml(DbName + ".xml", XmlWriteMode.WriteSchema);
                            retVal = true;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        lastError = "missing field : \"" + fieldName + "\"";
                    }
                }
                else
                {
                    lastError = "missing row : \"" + RecordName + "\"";
                }

            }
            catch (System.Exception ex)
            {
                
                lastError = "missing file : \"" + DbName + ".xml" + "\"";
            }
            return retVal;
        }

        /// <summary>
        /// The argument is "table.row": the last dot part becomes the new row's Name and the rest,
        /// dots included, the table path, so "a.b.sword" adds "sword" to a.b.xml.
        /// </summary>
        public bool AddRecord(string Db_Record_Name)
        {
            DataTable DbTable = new DataTable();
            char[] splitters = { '.' };
            string[] nameParts = Db_Record_Name.Split(splitters);

            string DbName = string.Join(".", nameParts, 0, nameParts.Length - 1);
            string RecordName = nameParts[nameParts.Length - 1];
            bool retVal = false;
            try
            {
                DbTable.ReadXml(DbName + ".xml");

                // NewRow gives a detached row with the table's columns and their default values;
                // it joins the table only at Rows.Add.
                DataRow DbRecord = DbTable.NewRow(); 

                if (DbRecord != null)
                {
                    try
                    {

                        // The record name goes into the "Name" column, the same column
                        // GetRecordNames lists; if that column is a key or unique, a name already
                        // present makes Rows.Add throw, and the catch reports a missing field with
                        // the file unchanged.
                        DbRecord.SetField<string>("Name",RecordName);
                        DbTable.Rows.Add(DbRecord);
                        DbTable.AcceptChanges();

                        // Rows.Add appends, so the new record is written last in the file.
                        DbTable.WriteXml(DbName + ".xml", XmlWriteMode.WriteSchema);

                        retVal = true;
                    }
                    catch (System.Exception ex)
                    {
                        lastError = "missing field : \"Name\"";
                    }
                }
                else
                {
                    lastError = "can't create row : \"" + RecordName + "\"";
                }

            }
            catch (System.Exception ex)
            {
                lastError = "missing file : \"" + DbName + ".xml" + "\"";
            }
            return retVal;
        }

        public bool InsertRecord(string Db_Record_Name,string before)
        {
            DataTable DbTable = new DataTable();
            char[] splitters = { '.' };
            string[] nameParts = Db_Record_Name.Split(splitters);

            string DbName = string.Join(".", nameParts, 0, nameParts.Length - 1);
            string RecordName = nameParts[nameParts.Length - 1];
            bool retVal = false;
            try
            {
                DbTable.ReadXml(DbName + ".xml");

                // Both the anchor row and the new row must exist; an unknown before name falls to
                // the else branch with the can't-create message.
                DataRow beforeRecord = DbTable.Rows.Find(before);
                DataRow DbRecord = DbTable.NewRow();

                if (DbRecord != null && beforeRecord != null)
                {
                    try
                    {
                        // Inserting at the anchor's own index pushes the anchor and every row
                        // after it down one place: with rows a, b, c and before "b", index 1 gives
                        // a, new, b, c, and WriteXml keeps that order.
                        int rowIndex = DbTable.Rows.IndexOf(beforeRecord);

                        DbRecord.SetField<string>("Name", RecordName);
                        DbTable.Rows.InsertAt(DbRecord, rowIndex);

                        DbTable.AcceptChanges();

                        DbTable.WriteXml(DbName + ".xml", XmlWriteMode.WriteSchema);

                        retVal = true;
                    }
                    catch (System.Exception ex)
                    {
                        // A duplicate Name under a unique key or a missing Name column ends here,
                        // and the file is not rewritten.
                        lastError = "can't insert record : \"" + RecordName + "\"";
                    }
                }
                else
                {
                    lastError = "can't create row : \"" + RecordName + "\"";
                }

            }
            catch (System.Exception ex)
            {
                lastError = "missing file : \"" + DbName + ".xml" + "\"";
            }
            return retVal;
        }

        public bool DeleteRecord(string Db_Record_Name)
        {
            DataTable DbTable = new DataTable();
            char[] splitters = { '.' };
            string[] nameParts = Db_Record_Name.Split(splitters);

            string DbName = string.Join(".", nameParts, 0, nameParts.Length - 1);
            string RecordName = nameParts[nameParts.Length - 1];
            bool retVal = false;
            try
            {
                DbTable.ReadXml(DbName + ".xml");

                DataRow DbRecord = DbTable.Rows.Find(RecordName);

                if (DbRecord != null)
                {
                    try
                    {
                        // Remove takes the row out of the collection outright rather than only
                        // marking it deleted, so it is absent from the written file.
                        DbTable.Rows.Remove(DbRecord);
                        DbTable.AcceptChanges();
                        DbTable.WriteXml(DbName + ".xml", XmlWriteMode.WriteSchema);
                        retVal = true;
                    }
                    catch (System.Exception ex)
                    {
                        lastError = "can't delete record : \"" + RecordName + "\"";
                    }
                }
                else
                {
                    lastError = "missing row : \"" + RecordName + "\"";
                }

            }
            catch (System.Exception ex)
            {
                lastError = "missing file : \"" + DbName + ".xml" + "\"";
            }
            return retVal;
        }

        public List<string> GetFieldNames(string dataBaseName)
        {
            List<string> names = new List<string>();
            DataTable DbTable = new DataTable();
            try
            {
                DbTable.ReadXml(dataBaseName + ".xml");
                for (int i = 0; i < DbTable.Columns.Count; i++)
                {
                    // Caption equals the column name unless the schema gave a separate caption;
                    // names come in column order, including any Name column.
                    names.Add(DbTable.Columns[i].Caption);
                }

            }
            catch (System.Exception ex)
            {
                lastError = "missing file : \"" + dataBaseName + ".xml" + "\"";
            }
            // On a failed load the list is empty, just like the result for a table with no
            // columns.
            return names;
        }

        public List<string> GetRecordNames(string dataBaseName)
        {
            List<string> names = new List<string>();
            DataTable DbTable = new DataTable();
            try
            {
                DbTable.ReadXml(dataBaseName + ".xml");

                for (int i = 0; i < DbTable.Rows.Count; i++)
                {
                    // Field<string> turns a null Name into a null entry; a table with no Name
                    // column throws at its first row and ends in the catch, reported as a missing
                    // file.
                    names.Add(DbTable.Rows[i].Field<string>("Name"));
                }

            }
            catch (System.Exception ex)
            {
                lastError = "missing file : \"" + dataBaseName + ".xml" + "\"";
            }
            return names;
        }
    }
}
