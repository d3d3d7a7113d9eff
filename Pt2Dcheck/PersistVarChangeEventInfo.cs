/*
 * Keeps one VarChangeEventInfo in a file whose path is the given prefix plus
 * "VarChangeEventInfo.vce", read with BinaryFormatter when constructed and written back by Store.
 * Increment and Decrement move the current value by step, clamped to min and max, and ValueString
 * formats it with three decimals.
 */
using System;

using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

namespace Pt2Dcheck
{
	/// <summary>
	/// Class PersistVarChangeEventInfo : 
	/// </summary>
	public class PersistVarChangeEventInfo
	{
		private BinaryFormatter bFormatter = new BinaryFormatter();
		private string vcePath = "";
		private NumberFormatInfo nfi;

		public VarChangeEventInfo vceInfo = new VarChangeEventInfo();

		public PersistVarChangeEventInfo(string _vcePath)
		{
			// at first : set culture for decimal point
			CultureInfo ci = new CultureInfo("de-DE" , false ); // useUserOverrides = false 
			nfi = ci.NumberFormat;
			// A point separator and no grouping make ValueString give e.g. "0.300" whatever the
			// system culture.
			nfi.NumberDecimalSeparator = ".";
			nfi.NumberGroupSeparator = "";


			// Plain concatenation, so the prefix must end with a directory separator.
			vcePath = _vcePath + "VarChangeEventInfo.vce";
			Load();
		}

		public void Load()
		{
			try
			{

				// If the file is missing or unreadable, vceInfo keeps its default values.
				using (Stream openFileStream = File.OpenRead(vcePath))
					vceInfo = (VarChangeEventInfo)bFormatter.Deserialize(openFileStream);
			}
			catch (System.Runtime.Serialization.SerializationException )
			{
				// a corrupt file or one of another version : the defaults stay
			}
			catch (FileNotFoundException )
			{
			}
			catch (DirectoryNotFoundException )
			{
				// used for wrong project specific paths of files. 
				MessageBox.Show("unknown project : \"" + vcePath + "\"", "pt2Dcheck error");
			}
		}
		public void Store()
		{
			try
			{
				// FileMode.Create overwrites any existing file.
				Stream SaveFileStream = new FileStream(vcePath, FileMode.Create, FileAccess.Write, FileShare.None);
				bFormatter.Serialize(SaveFileStream, vceInfo);
				SaveFileStream.Close();
			}
			catch (FileNotFoundException )
			{
			}
		}

		public string ValueString()
		{
			return String.Format(nfi, "{0:F3}", vceInfo.current);
		}


		public bool Increment()
		{
			bool rc = false;
			// Example: current 0.95, step 0.1, max 1.0 gives 1.05, clamped to 1.0, returning true;
			// at max nothing changes and false is returned.
			if( vceInfo.current < vceInfo.max )
			{
				vceInfo.current += vceInfo.step;
				// at first : limit to available range
				if (vceInfo.current > vceInfo.max)
				{
					vceInfo.current = vceInfo.max;
				}

				rc = true;
			}
			return rc;
		}
		public bool Decrement()
		{
			bool rc = false;
			if( vceInfo.current > vceInfo.min )
			{
				vceInfo.current -= vceInfo.step;
				if (vceInfo.current < vceInfo.min)
				{
					vceInfo.current = vceInfo.min;
				}
				rc = true;
			}
			return rc;
		}
	}
}
