/*
 * Reads and writes single values in XML-backed tables addressed by dotted names of the form
 * file.row.field. For example, "Motor.Axis1.Speed" opens Motor.xml, finds the row whose primary
 * key is Axis1 and uses the column Speed. Every call builds a fresh DataTable with ReadXml, so
 * nothing is kept between calls, and each setter rewrites the whole file together with its schema.
 * GetType and the getters compare a column's or cell's .NET type name with the DataType kinds.
 * Each method reports failure through a false or DataNone result and a message kept in lastError,
 * which GetLastError returns.
 */
using System;
using System.Data;

namespace DatabaseRW
{
  /// <summary>
  /// Result kinds of GetType; DataNone covers both failures and column types with no matching kind.
  /// </summary>
  public enum DataType
  {
    DataNone,
    DataString,
    DataDouble,
    DataInteger
  };

  public class DatabaseXML
  {
    /// <summary>
    /// Holds only the most recent failure message and starts empty. Successful calls never clear
    /// it, so GetLastError can still return an older message after a later call succeeds.
    /// </summary>
    private string lastError = "";
    public string GetLastError()
    {
      return lastError;
    }

    public DataType GetType(string Db_Record_Field_Name)
    {
      DataTable dataTable = new DataTable();
      // The name must contain at least two dots. With fewer parts, the indexing below throws
      // IndexOutOfRangeException outside the try, and it reaches the caller. Parts after the third
      // are ignored.
      string[]  nameParts = Db_Record_Field_Name.Split('.');
      string DbName = nameParts[0];
      string DbRecordName = nameParts[1];
      string DbRecordFieldName = nameParts[2];
      DataType result_Type = DataType.DataNone;
      Type Field_Type = null;
      try 
      {
        // Any exception from reading the file, not only a missing file, ends up in the catch below
        // with the missing-file message.
        dataTable.ReadXml(DbName + ".xml");
        DataColumn aColumn = dataTable.Columns[DbRecordFieldName];
        if (aColumn != null)
           Field_Type = aColumn.DataType;
        else
           lastError = "missing field : \"" + DbRecordFieldName + "\"";
      }
      catch (Exception)
      {
        lastError = "missing file : \"" + DbName + ".xml\"";
      }
      if (Field_Type != null)
      {
        // Matches on the type's short name: Double gives DataDouble, and both Int32 and Int64 give
        // DataInteger. String gives DataString, and any other type, such as Decimal or DateTime,
        // keeps DataNone.
        switch (Field_Type.Name)
        {
          case "Double" :
            result_Type = DataType.DataDouble;
          break;
          case "Int32" :
            result_Type = DataType.DataInteger;
          break;
          case "Int64" :
            result_Type = DataType.DataInteger;
          break;
          case "String" :
            result_Type = DataType.DataString;
          break;
          default :
          break;

        }
      }
      return result_Type;      
    }
    
		/// <summary>
		/// Succeeds only when the cell's runtime type is exactly Double. A DBNull, Int32 or String
		/// cell fails with a "type of" message naming that type, and value is then left as the
		/// caller passed it.
		/// </summary>
		public bool GetDouble(string Db_Record_Field_Name, ref double value)
		{
        DataTable dataTable = new DataTable();
        string[]  nameParts = Db_Record_Field_Name.Split('.');
        string DbName = nameParts[0];
        string DbRecordName = nameParts[1];
        string DbRecordFieldName = nameParts[2];
        bool OK = false;
        try 
        {
          dataTable.ReadXml(DbName + ".xml");
          // Rows.Find searches by the table's primary key, so the table in the file must define
          // one. A null result gives the missing-row message, while an exception from Find goes to
          // the outer catch.
          DataRow aRow = dataTable.Rows.Find(DbRecordName);
          if (aRow != null)
          {
            try
            {
              // The DataRow indexer throws for an unknown column name, and the inner catch reports
              // that as a missing field. An empty cell comes back as DBNull rather than null, so
              // it fails the type test instead.
              object                  aRowValue  = aRow[DbRecordFieldName];
              if ((aRowValue != null) && (aRowValue.GetType().Name.CompareTo("Double") == 0))
              {
                value = (double)aRowValue;
                OK = true;
              }
              else
              {
                lastError = "type of : \"" + DbRecordFieldName + "\" is : " + aRowValue.GetType().Name;
              }

            }   
            catch (Exception)
            {
              lastError = "missing field : \"" + DbRecordFieldName + "\"";
            }
          }
          else
            lastError = "missing row : \"" + DbRecordName + "\"";
        }
        catch (Exception)
        {
          lastError = "missing file : \"" + DbName + ".xml\"";
        }
        return OK;
		}
    
		/// <summary>
		/// Accepts Int32 and Int64 cells, and Convert.ToInt32 narrows an Int64, turning 42L into
		/// 42. A value beyond the int range, such as 3000000000, throws OverflowException; the
		/// inner catch takes it, and false is returned.
		/// </summary>
		public bool GetInteger(string Db_Record_Field_Name, ref int value)
		{
        DataTable dataTable = new DataTable();
        string[] nameParts = Db_Record_Field_Name.Split('.');
        string DbName = nameParts[0];
        string DbRecordName = nameParts[1];
        string DbRecordFieldName = nameParts[2];
        bool OK = false;
        try 
        {
          dataTable.ReadXml(DbName + ".xml");
          DataRow aRow = dataTable.Rows.Find(DbRecordName);
          if (aRow != null)
          {
            try
            {
              object                  aRowValue  = aRow[DbRecordFieldName];
              if ((aRowValue != null) &&
                  ((aRowValue.GetType().Name.CompareTo("Int32") == 0) || 
                   (aRowValue.GetType().Name.CompareTo("Int64") == 0))) 
              {
                value = Convert.ToInt32(aRowValue);
                OK = true;
              }
              else
              {
                lastError = "type of : \"" + DbRecordFieldName + "\" is : " + aRowValue.GetType().Name;
              }

            }   
            catch (Exception)
            {
              lastError = "missing field : \"" + DbRecordFieldName + "\"";
            }
          }
          else
            lastError = "missing row : \"" + DbRecordName + "\"";
        }
        catch (Exception)
        {
          lastError = "missing file : \"" + DbName + ".xml\"";
        }
        return OK;
    }
    
		/// <summary>
		/// Same lookup as GetDouble, accepting only cells whose runtime type is String; an empty
		/// cell holds DBNull and fails.
		/// </summary>
		public bool GetString(string Db_Record_Field_Name, ref string value)
		{
        DataTable dataTable = new DataTable();
        string[] nameParts = Db_Record_Field_Name.Split('.');
        string DbName = nameParts[0];
        string DbRecordName = nameParts[1];
        string DbRecordFieldName = nameParts[2];
        bool OK = false;
        try 
        {
          dataTable.ReadXml(DbName + ".xml");
          DataRow aRow = dataTable.Rows.Find(DbRecordName);
          if (aRow != null)
          {
            try
            {
              object                  aRowValue = aRow[DbRecordFieldName];
              if ((aRowValue != null) && (aRowValue.GetType().Name.CompareTo("String") == 0)) 
              {
                value = (string)aRowValue;
                OK = true;
              }
              else
              {
                lastError = "type of : \"" + DbRecordFieldName + "\" is : " + aRowValue.GetType().Name;
              }

            }   
            catch (Exception)
            {
              lastError = "missing field : \"" + DbRecordFieldName + "\"";
            }
          }
          else
            lastError = "missing row : \"" + DbRecordName + "\"";
        }
        catch (Exception)
        {
          lastError = "missing file : \"" + DbName + ".xml\"";
        }
        return OK;
    }    
    

		/// <summary>
		/// Reads the file, changes one cell and writes the whole table back, so each call costs a
		/// full read and rewrite. The DataColumn converts the value to its own type, and a
		/// conversion it rejects throws inside the inner try, returning false with the
		/// missing-field message. No row is created when the key is absent.
		/// </summary>
		public bool SetDouble(string Db_Record_Field_Name, double value)
		{
			DataTable dataTable = new DataTable();
			string[] nameParts = Db_Record_Field_Name.Split('.');
			string DbName = nameParts[0];
			string DbRecordName = nameParts[1];
			string DbRecordFieldName = nameParts[2];
			bool OK = false;
			try
			{
				dataTable.ReadXml(DbName + ".xml");
				DataRow aRow = dataTable.Rows.Find(DbRecordName);
				if (aRow != null)
				{
					try
					{
						if (aRow[DbRecordFieldName] != null)
						{
							aRow.SetField(DbRecordFieldName, value);
							// AcceptChanges marks the row unchanged before saving. WriteSchema
							// keeps the column types and primary key in the file, so the next
							// ReadXml and Rows.Find still work.
							dataTable.AcceptChanges();
							dataTable.WriteXml(DbName + ".xml", XmlWriteMode.WriteSchema);
							OK = true;
						}
					}
					catch (Exception)
					{
						lastError = "missing field : \"" + DbRecordFieldName + "\"";
					}
				}
				else
					lastError = "missing row : \"" + DbRecordName + "\"";

			}
			catch (Exception)
			{
				lastError = "missing file : \"" + DbName + ".xml\"";
			}
			return OK;
		}

		/// <summary>
		/// Same read, update and rewrite as SetDouble, with an int value.
		/// </summary>
		public bool SetInteger(string Db_Record_Field_Name, int value)
		{
			DataTable dataTable = new DataTable();
			string[] nameParts = Db_Record_Field_Name.Split('.');
			string DbName = nameParts[0];
			string DbRecordName = nameParts[1];
			string DbRecordFieldName = nameParts[2];
			bool OK = false;
			try
			{
				dataTable.ReadXml(DbName + ".xml");
				DataRow aRow = dataTable.Rows.Find(DbRecordName);
				if (aRow != null)
				{
					try
					{
						if (aRow[DbRecordFieldName] != null)
						{
							aRow.SetField(DbRecordFieldName, value);
							dataTable.AcceptChanges();
							dataTable.WriteXml(DbName + ".xml", XmlWriteMode.WriteSchema);
							OK = true;
						}
					}
					catch (Exception)
					{
						lastError = "missing field : \"" + DbRecordFieldName + "\"";
					}
				}
				else
					lastError = "missing row : \"" + DbRecordName + "\"";

			}
			catch (Exception)
			{
				lastError = "missing file : \"" + DbName + ".xml\"";
			}
			return OK;
		}

		/// <summary>
		/// Same read, update and rewrite as SetDouble, with a string value.
		/// </summary>
		public bool SetString(string Db_Record_Field_Name, string value)
		{
			DataTable dataTable = new DataTable();
			string[] nameParts = Db_Record_Field_Name.Split('.');
			string DbName = nameParts[0];
			string DbRecordName = nameParts[1];
			string DbRecordFieldName = nameParts[2];
			bool OK = false;
			try
			{
				dataTable.ReadXml(DbName + ".xml");
				DataRow aRow = dataTable.Rows.Find(DbRecordName);
				if (aRow != null)
				{
					try
					{
						if (aRow[DbRecordFieldName] != null)
						{
							aRow.SetField(DbRecordFieldName, value);
							dataTable.AcceptChanges();
							dataTable.WriteXml(DbName + ".xml", XmlWriteMode.WriteSchema);
							OK = true;
						}
					}
					catch (Exception)
					{
						lastError = "missing field : \"" + DbRecordFieldName + "\"";
					}
				}
				else
					lastError = "missing row : \"" + DbRecordName + "\"";

			}
			catch (Exception)
			{
				lastError = "missing file : \"" + DbName + ".xml\"";
			}
			return OK;
		}

		/// <summary>
		/// Takes a two-part name, file.record; fewer than two parts throws before the try. It
		/// appends a new row whose Name column holds the record part, leaves the other columns at
		/// their defaults, and rewrites the file. A missing Name column, or a constraint the new
		/// row breaks such as a duplicate unique value, throws in SetField or Rows.Add and returns
		/// false with the missing-field message.
		/// </summary>
		public bool AddRecord(string Db_Record_Name)
    {
      DataTable dataTable = new DataTable();
      string[]  nameParts = Db_Record_Name.Split('.');
      string DbName = nameParts[0];
      string DbRecordName = nameParts[1];
      bool OK = false;
      try 
      {
        dataTable.ReadXml(DbName + ".xml");
        DataRow aRow = dataTable.NewRow();
        if (aRow != null)
        {
          try
          {
            aRow.SetField("Name", DbRecordName);
            dataTable.Rows.Add(aRow);
            dataTable.AcceptChanges();
            dataTable.WriteXml(DbName + ".xml",XmlWriteMode.WriteSchema);
            OK = true;
          }
          catch (Exception)
          {
            lastError = "missing field : \"Name\"";
          }
        }
        else
          lastError = "can't create row : \"" + DbRecordName + "\"";

      }
      catch (Exception)
      {
        lastError = "missing file : \"" + DbName + ".xml\"";
      }
      return OK;
    }
  }
}
