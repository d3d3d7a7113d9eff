/*
 * Reads and writes single cells of tables kept as XML files, addressed by a dotted
 * "table.row.field" name. The first part picks the file "<table>.xml", and the second is matched
 * by DataRowCollection.Find against the table's primary key. The third names the column. Each
 * lookup and update method loads the whole file into a fresh DataTable, so nothing is cached and a
 * Set is seen by the next Get. The Get and Set methods return false on failure and leave a message
 * in lastErrorMsg for GetLastError; a successful call leaves the previous message in place.
 */
using System;
using System.Data;

public class DatabaseXML
{
    /// <summary>
    /// Holds the message from the most recent failure. It is empty until a failure occurs and no
    /// method here clears it, so it only describes a call that just reported failure.
    /// </summary>
    string lastErrorMsg = "";

    private void SetLastError(string lastError)
    {
        this.lastErrorMsg = lastError;
    }

    public DatabaseXML()
    {
    }

    /// <summary>
    /// Returns the stored message without clearing it, so two calls in a row give the same text.
    /// </summary>
    public string GetLastError()
    {
        return this.lastErrorMsg;
    }

    /// <summary>
    /// Expects "table.row.field"; the first part names the file "table.xml" and the third names the
    /// column. With fewer than three parts, nameParts[2] throws before the try, so the exception
    /// reaches the caller. Parts after the third are ignored.
    /// </summary>
    public DataType GetType(string Db_Record_Field_Name)
    {
        // DB_NONE is returned when the file or column is missing. It is also returned when the
        // column exists but has a type other than the four mapped below, and in that case no
        // message is set.
        DataType dataType = DataType.DB_NONE;
        System.Type type = null;
        DataTable dataTable = new DataTable();
        string[] nameParts = Db_Record_Field_Name.Split('.');
        string DbName = nameParts[0];
        string columnName = nameParts[2];
        try
        {
            // Any exception here, such as malformed XML, is reported as a missing file.
            // Columns[name] returns null rather than throwing for an unknown name, which is why
            // that case gets its own message.
            dataTable.ReadXml(DbName + ".xml");
            DataColumn dataColumn = dataTable.Columns[columnName];
            if (dataColumn != null)
            {
                type = dataColumn.DataType;
            }
            else
            {
                this.lastErrorMsg = "missing field : \"" + columnName + "\"";
            }
        }
        catch (System.Exception)
        {
            this.lastErrorMsg = "missing file : \"" + DbName + ".xml" + "\"";
        }
        if (type != null)
        {
            // Each line tests one CLR type name and otherwise keeps the previous result; since a
            // type has one name, at most one line changes dataType. For example, a Decimal column
            // matches none and stays DB_NONE, while an Int64 column becomes DB_TYPE_INTEGER on the
            // third line.
            dataType = ((!(type.Name.CompareTo("Double") == 0)) ? dataType : DataType.DB_TYPE_FLOAT);
            dataType = ((!(type.Name.CompareTo("Int32") == 0)) ? dataType : DataType.DB_TYPE_INTEGER);
            dataType = ((!(type.Name.CompareTo("Int64") == 0)) ? dataType : DataType.DB_TYPE_INTEGER);
            dataType = ((!(type.Name.CompareTo("String") == 0)) ? dataType : DataType.DB_TYPE_STRING);
        }
        return dataType;
    }

    /// <summary>
    /// Leaves value untouched unless it returns true. The outer catch sees only failures of
    /// ReadXml, because the row lookup and the cell access have their own catches. Every path
    /// inside the row branch returns, so the missing-row message is reached only when Find found
    /// nothing.
    /// </summary>
    public bool GetDouble(string Db_Record_Field_Name, ref double value)
    {
        object fetchedValue = null;
        string columnName = null;
        // Splitting needs at least three parts. With fewer, indexing nameParts[1] or nameParts[2]
        // throws IndexOutOfRangeException to the caller, since it runs before any try.
        string[] nameParts = Db_Record_Field_Name.Split('.');
        string DbName = nameParts[0];
        string RecordName = nameParts[1];
        columnName = nameParts[2];
        bool result = false;
        DataTable dataTable = new DataTable();
        try
        {
            dataTable.ReadXml(DbName + ".xml");
            // Find searches by the table's primary key, so the file must define one. The key
            // string is converted to the key column's type. When Find throws for either, the row
            // counts as missing; the file was read.
            DataRow dataRow = null;
            try { dataRow = dataTable.Rows.Find(RecordName); } catch (System.Exception) { }
            if (dataRow != null)
            {
                try
                {
                    // The DataRow string indexer throws ArgumentException for an unknown column,
                    // which the catch below turns into the missing-field message. An empty cell
                    // comes back as DBNull.Value, not null, so it fails the Double check and the
                    // message reports type DBNull.
                    fetchedValue = dataRow[columnName];
                    // Comparing Type.Name lets only an exact Double cell pass; a Single or Decimal
                    // cell is refused with a type message rather than converted.
                    if (fetchedValue != null && fetchedValue.GetType().Name.CompareTo("Double") == 0)
                    {
                        value = (double)fetchedValue;
                        result = true;
                    }
                    else
                    {
                        this.lastErrorMsg = "type of : \"" + columnName + "\" is : " + fetchedValue.GetType().Name;
                    }
                    return result;
                }
                catch (System.Exception)
                {
                    this.lastErrorMsg = "missing field : \"" + columnName + "\"";
                    return result;
                }
            }
            this.lastErrorMsg = "missing row : \"" + RecordName + "\"";
        }
        catch (System.Exception)
        {
            this.lastErrorMsg = "missing file : \"" + DbName + ".xml" + "\"";
        }
        return result;
    }

    /// <summary>
    /// Uses the same file, row and column lookup as GetDouble, but accepts both Int32 and Int64
    /// cells. Other integer types, such as Int16, are refused with a type message.
    /// </summary>
    public bool GetInteger(string Db_Record_Field_Name, ref int value)
    {
        object fetchedValue = null;
        long longValue = 0L;
        string columnName = null;
        string[] nameParts = Db_Record_Field_Name.Split('.');
        string DbName = nameParts[0];
        string RecordName = nameParts[1];
        columnName = nameParts[2];
        bool result = false;
        DataTable dataTable = new DataTable();
        try
        {
            dataTable.ReadXml(DbName + ".xml");
            DataRow dataRow = null;
            try { dataRow = dataTable.Rows.Find(RecordName); } catch (System.Exception) { }
            if (dataRow != null)
            {
                try
                {
                    fetchedValue = dataRow[columnName];
                    if (fetchedValue != null)
                    {
                        if (fetchedValue.GetType().Name.CompareTo("Int32") == 0)
                        {
                            value = (int)fetchedValue;
                            result = true;
                        }
                        // This is a separate if, not else-if, so it is still tested after an Int32
                        // match. The else-if on !result below keeps an Int32 success from being
                        // overwritten by a type message.
                        if (fetchedValue.GetType().Name.CompareTo("Int64") == 0)
                        {
                            longValue = (long)fetchedValue;
                            // In an unchecked context the narrowing cast keeps the low 32 bits, so
                            // 4294967297 (2^32 + 1) comes back as 1 with result true. In a checked
                            // context it throws OverflowException, which the catch below reports
                            // as a missing field.
                            value = (int)longValue;
                            result = true;
                        }
                        else if (!result)
                        {
                            this.lastErrorMsg = "type of : \"" + columnName + "\" is : " + fetchedValue.GetType().Name;
                        }
                    }
                    return result;
                }
                catch (System.Exception)
                {
                    this.lastErrorMsg = "missing field : \"" + columnName + "\"";
                    return result;
                }
            }
            this.lastErrorMsg = "missing row : \"" + RecordName + "\"";
        }
        catch (System.Exception)
        {
            this.lastErrorMsg = "missing file : \"" + DbName + ".xml" + "\"";
        }
        return result;
    }

    /// <summary>
    /// Uses the same lookup as GetDouble. Only a cell whose runtime type is String succeeds, so a
    /// DBNull cell fails even in a string column.
    /// </summary>
    public bool GetString(string Db_Record_Field_Name, ref string value)
    {
        object fetchedValue = null;
        string columnName = null;
        string[] nameParts = Db_Record_Field_Name.Split('.');
        string DbName = nameParts[0];
        string RecordName = nameParts[1];
        columnName = nameParts[2];
        bool result = false;
        DataTable dataTable = new DataTable();
        try
        {
            dataTable.ReadXml(DbName + ".xml");
            DataRow dataRow = null;
            try { dataRow = dataTable.Rows.Find(RecordName); } catch (System.Exception) { }
            if (dataRow != null)
            {
                try
                {
                    fetchedValue = dataRow[columnName];
                    if (fetchedValue != null && fetchedValue.GetType().Name.CompareTo("String") == 0)
                    {
                        value = (string)fetchedValue;
                        result = true;
                    }
                    else
                    {
                        this.lastErrorMsg = "type of : \"" + columnName + "\" is : " + fetchedValue.GetType().Name;
                    }
                    return result;
                }
                catch (System.Exception)
                {
                    this.lastErrorMsg = "missing field : \"" + columnName + "\"";
                    return result;
                }
            }
            this.lastErrorMsg = "missing row : \"" + RecordName + "\"";
        }
        catch (System.Exception)
        {
            this.lastErrorMsg = "missing file : \"" + DbName + ".xml" + "\"";
        }
        return result;
    }

    /// <summary>
    /// Refuses to write unless the cell already holds a Double, so this method cannot fill in a
    /// DBNull cell. On success the whole table is written back over the same file.
    /// </summary>
    public bool SetDouble(string Db_Record_Field_Name, double value)
    {
        DataTable dataTable = new DataTable();
        object fetchedValue = null;
        string columnName = null;
        string[] nameParts = Db_Record_Field_Name.Split('.');
        string DbName = nameParts[0];
        string RecordName = nameParts[1];
        columnName = nameParts[2];
        bool result = false;
        try
        {
            dataTable.ReadXml(DbName + ".xml");
            DataRow dataRow = null;
            try { dataRow = dataTable.Rows.Find(RecordName); } catch (System.Exception) { }
            if (dataRow != null)
            {
                try
                {
                    fetchedValue = dataRow[columnName];
                    if (fetchedValue != null && fetchedValue.GetType().Name.CompareTo("Double") == 0)
                    {
                        dataRow[columnName] = value;
                        // AcceptChanges commits the edit, so the row's current and original values
                        // agree when the table is serialized.
                        dataTable.AcceptChanges();
                        // WriteSchema stores the column types and primary key inline. The next
                        // ReadXml depends on them to restore the typed columns that the checks
                        // compare against and the key that Find searches.
                        dataTable.WriteXml(DbName + ".xml", XmlWriteMode.WriteSchema);
                        result = true;
                    }
                    else
                    {
                        this.lastErrorMsg = "type of : \"" + columnName + "\" is : " + fetchedValue.GetType().Name;
                    }
                    return result;
                }
                catch (System.Exception ex)
                {
                    // A failed write back is no missing field.
                    this.lastErrorMsg = (ex is System.IO.IOException || ex is UnauthorizedAccessException) ? "can't write file : \"" + DbName + ".xml" + "\"" : "missing field : \"" + columnName + "\"";
                    return result;
                }
            }
            this.lastErrorMsg = "missing row : \"" + RecordName + "\"";
        }
        catch (System.Exception)
        {
            this.lastErrorMsg = "missing file : \"" + DbName + ".xml" + "\"";
        }
        return result;
    }

    /// <summary>
    /// Only an Int32 cell is accepted here. An Int64 column, which GetInteger reads, is refused
    /// with a type message naming Int64.
    /// </summary>
    public bool SetInteger(string Db_Record_Field_Name, int value)
    {
        DataTable dataTable = new DataTable();
        object fetchedValue = null;
        string columnName = null;
        string[] nameParts = Db_Record_Field_Name.Split('.');
        string DbName = nameParts[0];
        string RecordName = nameParts[1];
        columnName = nameParts[2];
        bool result = false;
        try
        {
            dataTable.ReadXml(DbName + ".xml");
            DataRow dataRow = null;
            try { dataRow = dataTable.Rows.Find(RecordName); } catch (System.Exception) { }
            if (dataRow != null)
            {
                try
                {
                    fetchedValue = dataRow[columnName];
                    if (fetchedValue != null && fetchedValue.GetType().Name.CompareTo("Int32") == 0)
                    {
                        // The int argument is boxed as Int32, the same type the check above
                        // required of the old cell.
                        dataRow[columnName] = value;
                        dataTable.AcceptChanges();
                        dataTable.WriteXml(DbName + ".xml", XmlWriteMode.WriteSchema);
                        result = true;
                    }
                    else
                    {
                        this.lastErrorMsg = "type of : \"" + columnName + "\" is : " + fetchedValue.GetType().Name;
                    }
                    return result;
                }
                catch (System.Exception ex)
                {
                    // A failed write back is no missing field.
                    this.lastErrorMsg = (ex is System.IO.IOException || ex is UnauthorizedAccessException) ? "can't write file : \"" + DbName + ".xml" + "\"" : "missing field : \"" + columnName + "\"";
                    return result;
                }
            }
            this.lastErrorMsg = "missing row : \"" + RecordName + "\"";
        }
        catch (System.Exception)
        {
            this.lastErrorMsg = "missing file : \"" + DbName + ".xml" + "\"";
        }
        return result;
    }

    /// <summary>
    /// Follows the same read, check, assign and write-back sequence as SetDouble, but requires the
    /// current cell to hold a String.
    /// </summary>
    public bool SetString(string Db_Record_Field_Name, string value)
    {
        DataTable dataTable = new DataTable();
        object fetchedValue = null;
        string columnName = null;
        string[] nameParts = Db_Record_Field_Name.Split('.');
        string DbName = nameParts[0];
        string RecordName = nameParts[1];
        columnName = nameParts[2];
        bool result = false;
        try
        {
            dataTable.ReadXml(DbName + ".xml");
            DataRow dataRow = null;
            try { dataRow = dataTable.Rows.Find(RecordName); } catch (System.Exception) { }
            if (dataRow != null)
            {
                try
                {
                    fetchedValue = dataRow[columnName];
                    if (fetchedValue != null && fetchedValue.GetType().Name.CompareTo("String") == 0)
                    {
                        dataRow[columnName] = value;
                        dataTable.AcceptChanges();
                        // The file is rewritten on every successful call, even when the new string
                        // equals the old one.
                        dataTable.WriteXml(DbName + ".xml", XmlWriteMode.WriteSchema);
                        result = true;
                    }
                    else
                    {
                        this.lastErrorMsg = "type of : \"" + columnName + "\" is : " + fetchedValue.GetType().Name;
                    }
                    return result;
                }
                catch (System.Exception ex)
                {
                    // A failed write back is no missing field.
                    this.lastErrorMsg = (ex is System.IO.IOException || ex is UnauthorizedAccessException) ? "can't write file : \"" + DbName + ".xml" + "\"" : "missing field : \"" + columnName + "\"";
                    return result;
                }
            }
            this.lastErrorMsg = "missing row : \"" + RecordName + "\"";
        }
        catch (System.Exception)
        {
            this.lastErrorMsg = "missing file : \"" + DbName + ".xml" + "\"";
        }
        return result;
    }
}
