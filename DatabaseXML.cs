using System;
using System.Data;

public class DatabaseXML
{
    /// <summary>
    /// This is overwritten by each failure and never cleared on success, so it is only meaningful
    /// right after a call returned false or DB_NONE.
    /// </summary>
    string lastErrorMsg = "";

    private void SetLastError(string lastError)
    {
        this.lastErrorMsg = lastError;
    }

    public DatabaseXML()
    {
    }

    public string GetLastError()
    {
        return this.lastErrorMsg;
    }

    /// <summary>
    /// Expects "table.row.field"; the first part names the file "table.xml" and the third names the
    /// column. With fewer than three parts, array[2] throws before the try, so the exception
    /// reaches the caller. Parts after the third are ignored.
    /// </summary>
    public DataType GetType(string Db_Record_Field_Name)
    {
        DataType dataType = DataType.DB_NONE;
        System.Type type = null;
        // The file is read again on every call; nothing is cached between calls.
        DataTable dataTable = new DataTable();
        string[] array = Db_Record_Field_Name.Split(new char[]
        {
            '.'
        });
        string str = array[0];
        string columnName = array[2];
        try
        {
            dataTable.ReadXml(str + ".xml");
            DataColumn dataColumn = dataTable.Columns[columnName];
            if (dataColumn != null)
            {
                type = dataColumn.DataType;
            }
            else
            {
                string lastError = "missing field : \"" + columnName + "\"";
                this.lastErrorMsg = lastError;
            }
        }
        catch (System.Exception)
        {
            string lastError2 = "missing file : \"" + str + ".xml" + "\"";
            this.lastErrorMsg = lastError2;
        }
        // Each mapping line below replaces the kind only when the type name matches, so at most
        // one applies. Any other column type, or a failed lookup, leaves DB_TYPE_NONE.
        if (type != null)
        {
            dataType = ((!(type.Name.CompareTo("Double") == 0)) ? dataType : DataType.DB_TYPE_FLOAT);
            dataType = ((!(type.Name.CompareTo("Int32") == 0)) ? dataType : DataType.DB_TYPE_INTEGER);
            dataType = ((!(type.Name.CompareTo("Int64") == 0)) ? dataType : DataType.DB_TYPE_INTEGER);
            dataType = ((!(type.Name.CompareTo("String") == 0)) ? dataType : DataType.DB_TYPE_STRING);
        }
        return dataType;
    }

    /// <summary>
    /// Returns true only when the stored value is a Double. Otherwise value is left untouched and
    /// the reason is kept in lastErrorMsg.
    /// </summary>
    public bool GetDouble(string Db_Record_Field_Name, ref double value)
    {
        object obj = null;
        string columnName = null;
        string[] array = Db_Record_Field_Name.Split(new char[]
        {
            '.'
        });
        string str = array[0];
        string value2 = array[1];
        columnName = array[2];
        bool result = false;
        DataTable dataTable = new DataTable();
        try
        {
            dataTable.ReadXml(str + ".xml");
            // Find searches by the table's primary key, so the file must define one. The key
            // string is converted to the key column's type. When Find throws for either, the row
            // counts as missing; the file was read.
            DataRow dataRow = null;
            try { dataRow = dataTable.Rows.Find(value2); } catch (System.Exception) { }
            if (dataRow != null)
            {
                try
                {
                    // The indexer throws for an unknown column name; the inner catch reports that
                    // as a missing field.
                    obj = dataRow[columnName];
                    // An empty cell comes back as DBNull rather than null, so it fails this test
                    // and is reported with type "DBNull".
                    if (obj != null && obj.GetType().Name.CompareTo("Double") == 0)
                    {
                        value = (double)obj;
                        result = true;
                    }
                    else
                    {
                        string lastError = "type of : \"" + columnName + "\" is : " + obj.GetType().Name;
                        this.lastErrorMsg = lastError;
                    }
                    return result;
                }
                catch (System.Exception)
                {
                    string lastError2 = "missing field : \"" + columnName + "\"";
                    this.lastErrorMsg = lastError2;
                    return result;
                }
            }
            // This is reached only when no row has that key, because the row branch always
            // returns.
            string lastError3 = "missing row : \"" + value2 + "\"";
            this.lastErrorMsg = lastError3;
        }
        catch (System.Exception)
        {
            string lastError4 = "missing file : \"" + str + ".xml" + "\"";
            this.lastErrorMsg = lastError4;
        }
        return result;
    }

    /// <summary>
    /// Accepts Int32 or Int64 columns. Int64 values are narrowed to int.
    /// </summary>
    public bool GetInteger(string Db_Record_Field_Name, ref int value)
    {
        object obj = null;
        long num = 0L;
        string columnName = null;
        string[] array = Db_Record_Field_Name.Split(new char[]
        {
            '.'
        });
        string str = array[0];
        string value2 = array[1];
        columnName = array[2];
        bool result = false;
        DataTable dataTable = new DataTable();
        try
        {
            dataTable.ReadXml(str + ".xml");
            DataRow dataRow = null;
            try { dataRow = dataTable.Rows.Find(value2); } catch (System.Exception) { }
            if (dataRow != null)
            {
                try
                {
                    obj = dataRow[columnName];
                    if (obj != null)
                    {
                        if (obj.GetType().Name.CompareTo("Int32") == 0)
                        {
                            value = (int)obj;
                            result = true;
                        }
                        // This is not chained with else to the Int32 test. For an Int32 value,
                        // result is already true, so the error branch below is skipped.
                        if (obj.GetType().Name.CompareTo("Int64") == 0)
                        {
                            num = (long)obj;
                            // An unchecked cast keeps only the low 32 bits, so Int64 values
                            // outside the int range arrive changed.
                            value = (int)num;
                            result = true;
                        }
                        else if (!result)
                        {
                            string lastError = "type of : \"" + columnName + "\" is : " + obj.GetType().Name;
                            this.lastErrorMsg = lastError;
                        }
                    }
                    return result;
                }
                catch (System.Exception)
                {
                    string lastError2 = "missing field : \"" + columnName + "\"";
                    this.lastErrorMsg = lastError2;
                    return result;
                }
            }
            string lastError3 = "missing row : \"" + value2 + "\"";
            this.lastErrorMsg = lastError3;
        }
        catch (System.Exception)
        {
            string lastError4 = "missing file : \"" + str + ".xml" + "\"";
            this.lastErrorMsg = lastError4;
        }
        return result;
    }

    /// <summary>
    /// Returns true only for a String cell. An empty cell is DBNull and is reported as a type
    /// mismatch.
    /// </summary>
    public bool GetString(string Db_Record_Field_Name, ref string value)
    {
        object obj = null;
        string columnName = null;
        string[] array = Db_Record_Field_Name.Split(new char[]
        {
            '.'
        });
        string str = array[0];
        string value2 = array[1];
        columnName = array[2];
        bool result = false;
        DataTable dataTable = new DataTable();
        try
        {
            dataTable.ReadXml(str + ".xml");
            DataRow dataRow = null;
            try { dataRow = dataTable.Rows.Find(value2); } catch (System.Exception) { }
            if (dataRow != null)
            {
                try
                {
                    obj = dataRow[columnName];
                    if (obj != null && obj.GetType().Name.CompareTo("String") == 0)
                    {
                        value = (string)obj;
                        result = true;
                    }
                    else
                    {
                        string lastError = "type of : \"" + columnName + "\" is : " + obj.GetType().Name;
                        this.lastErrorMsg = lastError;
                    }
                    return result;
                }
                catch (System.Exception)
                {
                    string lastError2 = "missing field : \"" + columnName + "\"";
                    this.lastErrorMsg = lastError2;
                    return result;
                }
            }
            string lastError3 = "missing row : \"" + value2 + "\"";
            this.lastErrorMsg = lastError3;
        }
        catch (System.Exception)
        {
            string lastError4 = "missing file : \"" + str + ".xml" + "\"";
            this.lastErrorMsg = lastError4;
        }
        return result;
    }

    /// <summary>
    /// Writes only into an existing Double cell. The new value is stored and the whole table is
    /// rewritten to the file in the same call.
    /// </summary>
    public bool SetDouble(string Db_Record_Field_Name, double value)
    {
        DataTable dataTable = new DataTable();
        object obj = null;
        string text = null;
        string[] array = Db_Record_Field_Name.Split(new char[]
        {
            '.'
        });
        string str = array[0];
        string value2 = array[1];
        text = array[2];
        bool result = false;
        try
        {
            dataTable.ReadXml(str + ".xml");
            DataRow dataRow = null;
            try { dataRow = dataTable.Rows.Find(value2); } catch (System.Exception) { }
            if (dataRow != null)
            {
                try
                {
                    obj = dataRow[text];
                    // The current cell decides the type check, so an empty (DBNull) cell cannot be
                    // set through this method.
                    if (obj != null && obj.GetType().Name.CompareTo("Double") == 0)
                    {
                        obj = value;
                        dataRow[text] = obj;
                        // AcceptChanges commits the edit, so the table holds one current version
                        // of each row before it is saved.
                        dataTable.AcceptChanges();
                        // WriteSchema keeps the column types and key in the file. Without them,
                        // the next ReadXml would read every column as String, and the typed checks
                        // and Find would no longer work.
                        dataTable.WriteXml(str + ".xml", XmlWriteMode.WriteSchema);
                        result = true;
                    }
                    else
                    {
                        string lastError = "type of : \"" + text + "\" is : " + obj.GetType().Name;
                        this.lastErrorMsg = lastError;
                    }
                    return result;
                }
                catch (System.Exception ex)
                {
                    // A failed write back is no missing field.
                    string lastError2 = (ex is System.IO.IOException || ex is UnauthorizedAccessException) ? "can't write file : \"" + str + ".xml" + "\"" : "missing field : \"" + text + "\"";
                    this.lastErrorMsg = lastError2;
                    return result;
                }
            }
            string lastError3 = "missing row : \"" + value2 + "\"";
            this.lastErrorMsg = lastError3;
        }
        catch (System.Exception)
        {
            string lastError4 = "missing file : \"" + str + ".xml" + "\"";
            this.lastErrorMsg = lastError4;
        }
        return result;
    }

    /// <summary>
    /// Only Int32 cells are accepted here, although GetInteger also reads Int64. An Int64 column is
    /// refused with a type message.
    /// </summary>
    public bool SetInteger(string Db_Record_Field_Name, int value)
    {
        DataTable dataTable = new DataTable();
        object obj = null;
        string text = null;
        string[] array = Db_Record_Field_Name.Split(new char[]
        {
            '.'
        });
        string str = array[0];
        string value2 = array[1];
        text = array[2];
        bool result = false;
        try
        {
            dataTable.ReadXml(str + ".xml");
            DataRow dataRow = null;
            try { dataRow = dataTable.Rows.Find(value2); } catch (System.Exception) { }
            if (dataRow != null)
            {
                try
                {
                    obj = dataRow[text];
                    if (obj != null && obj.GetType().Name.CompareTo("Int32") == 0)
                    {
                        obj = value;
                        dataRow[text] = obj;
                        dataTable.AcceptChanges();
                        dataTable.WriteXml(str + ".xml", XmlWriteMode.WriteSchema);
                        result = true;
                    }
                    else
                    {
                        string lastError = "type of : \"" + text + "\" is : " + obj.GetType().Name;
                        this.lastErrorMsg = lastError;
                    }
                    return result;
                }
                catch (System.Exception ex)
                {
                    // A failed write back is no missing field.
                    string lastError2 = (ex is System.IO.IOException || ex is UnauthorizedAccessException) ? "can't write file : \"" + str + ".xml" + "\"" : "missing field : \"" + text + "\"";
                    this.lastErrorMsg = lastError2;
                    return result;
                }
            }
            string lastError3 = "missing row : \"" + value2 + "\"";
            this.lastErrorMsg = lastError3;
        }
        catch (System.Exception)
        {
            string lastError4 = "missing file : \"" + str + ".xml" + "\"";
            this.lastErrorMsg = lastError4;
        }
        return result;
    }

    /// <summary>
    /// Only String cells are accepted. The file is rewritten with its schema, like in the other
    /// setters.
    /// </summary>
    public bool SetString(string Db_Record_Field_Name, string value)
    {
        DataTable dataTable = new DataTable();
        object obj = null;
        string text = null;
        string[] array = Db_Record_Field_Name.Split(new char[]
        {
            '.'
        });
        string str = array[0];
        string value2 = array[1];
        text = array[2];
        bool result = false;
        try
        {
            dataTable.ReadXml(str + ".xml");
            DataRow dataRow = null;
            try { dataRow = dataTable.Rows.Find(value2); } catch (System.Exception) { }
            if (dataRow != null)
            {
                try
                {
                    obj = dataRow[text];
                    if (obj != null && obj.GetType().Name.CompareTo("String") == 0)
                    {
                        obj = value;
                        dataRow[text] = value;
                        dataTable.AcceptChanges();
                        dataTable.WriteXml(str + ".xml", XmlWriteMode.WriteSchema);
                        result = true;
                    }
                    else
                    {
                        string lastError = "type of : \"" + text + "\" is : " + obj.GetType().Name;
                        this.lastErrorMsg = lastError;
                    }
                    return result;
                }
                catch (System.Exception ex)
                {
                    // A failed write back is no missing field.
                    string lastError2 = (ex is System.IO.IOException || ex is UnauthorizedAccessException) ? "can't write file : \"" + str + ".xml" + "\"" : "missing field : \"" + text + "\"";
                    this.lastErrorMsg = lastError2;
                    return result;
                }
            }
            string lastError3 = "missing row : \"" + value2 + "\"";
            this.lastErrorMsg = lastError3;
        }
        catch (System.Exception)
        {
            string lastError4 = "missing file : \"" + str + ".xml" + "\"";
            this.lastErrorMsg = lastError4;
        }
        return result;
    }
}
