/*
 * Writes one named parameter of a chosen item through a PtRcParamControl while the program runs.
 * The item is selected first, because the parameter's index is looked up from its label within
 * that item. The text value is then converted by slot type: integers and doubles are parsed with a
 * fixed format and checked against the slot's range text, while enum and binary-string slots take
 * the text unchanged. The control is updated afterwards as interim data.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using ParamAccess;

namespace Pt2Dcheck
{
  public class ChangeParameterInRuntime
  {
    /// <summary>
    /// Shared by all three converters. It is built from de-DE but uses '.' as the decimal point and
    /// has no group separator.
    /// </summary>
    NumberFormatInfo nfi = null;

    public ChangeParameterInRuntime()
    {
      nfi = (new CultureInfo("de-DE", false)).NumberFormat;
      nfi.NumberDecimalSeparator = ".";
      nfi.NumberGroupSeparator = "";
    }

    /// <summary>
    /// An index below 0, or at or above MaxTableItems, writes nothing and also skips Update. A
    /// value that fails conversion or its range check is dropped without notice, but Update still
    /// runs.
    /// </summary>
    public void ChangeParameter(PtRcParamControl paramControl, string itemName, string parameterName, string itemValue, bool recalc)
    {
      int index = -1;

      paramControl.SelectItem("");
      paramControl.SelectItem(itemName);
      index = paramControl.IndexFromLabel(parameterName);
      if ((index >= 0) && (index < paramControl.MaxTableItems))
      {
        PtParamScreenInfo screenInfo;
        screenInfo = paramControl.GetScreenInfo(index);
        // stringList carries the slot's allowed range as text, for example "0...100". PPT_MASK
        // slots are never written here.
        switch (screenInfo.type)
        {
          case PtParamTableType.PPT_INT:
            if (paramControl != null)
            {
              int value = 0;
              if (ConvertToInt(itemValue, screenInfo.stringList, ref value))
                paramControl.SetValueInt(index, value);
            }
            break;
          case PtParamTableType.PPT_UINT:
            if (paramControl != null)
            {
              uint value = 0;
              if (ConvertToUInt(itemValue, screenInfo.stringList, ref value))
                paramControl.SetValueUInt(index, value);
            }
            break;
          case PtParamTableType.PPT_DOUBLE:
            if (paramControl != null)
            {
              double value = 0;
              if(ConvertToDouble(itemValue, screenInfo.stringList, ref value))
                paramControl.SetValueDouble(index, value);
            }
            break;
          case PtParamTableType.PPT_ENUM:
            if (paramControl != null)
              paramControl.SetValueString(index, itemValue);
            break;
          case PtParamTableType.PPT_BINSTRING:
            if (paramControl != null)
              paramControl.SetValueString(index, itemValue);
            break;
          case PtParamTableType.PPT_MASK:
            break;
        }
        paramControl.Update(recalc, PtRcDataSetFlag.PRDF_INTERIM);
      }
    }

    /// <summary>
    /// Text is cut at the first '.' or ',', so "12.7" gives 12 with no rounding. Text that does not
    /// parse, such as an empty one, is refused.
    /// </summary>
    private bool ConvertToInt(string text, string range, ref int intValue)
    {
      // Range text is split on "..." and on single spaces, and the first two pieces are the
      // bounds. For range "0...100" and text "150", est is {"0","100"}; since 150 > 100 the call
      // returns false and intValue is left untouched.
      int value = 0;
      int minVal, maxVal;
      bool isOk = false;
      string[] est;
      string trenner = "...";
      string trenner1 = " ";

      try
      {
        char[] delimiter = { '.', ',' };
        string[] teile = text.Split(delimiter);
        if (teile.Count() > 0)
          value = int.Parse(teile[0], nfi);
      }
      catch (Exception)
      {
        // Unparsable text and overflow, such as "99999999999", end here and leave intValue
        // unchanged.
        return false;
      }
      // Range text without "..." means no limits, so any value that parsed is accepted.
      if (range.Contains(trenner))
      {
        est = range.Split(new string[] { trenner, trenner1 }, StringSplitOptions.None);
        try
        {
          // A bound that does not parse is caught below and refuses the value. This includes an
          // empty piece left by spaces next to the dots.
          minVal = int.Parse(est[0], nfi);
          maxVal = int.Parse(est[1], nfi);
          if ((value >= minVal) && (value <= maxVal))
            isOk = true;
        }
        catch (Exception)
        {
        }
      }
      else
        isOk = true;
      if (isOk)
        intValue = value;
      return (isOk);
    }


    /// <summary>
    /// Follows the same steps as ConvertToInt but with uint.Parse. Text such as "-3" throws on
    /// parsing, so negative input is refused rather than wrapped.
    /// </summary>
    private bool ConvertToUInt(string text, string range, ref uint intValue)
    {
      uint value = 0;
      uint minVal, maxVal;
      bool isOk = false;
      string[] est;
      string trenner = "...";
      string trenner1 = " ";

      try
      {
        char[] delimiter = { '.', ',' };
        string[] teile = text.Split(delimiter);
        if (teile.Count() > 0)
          value = uint.Parse(teile[0], nfi);
      }
      catch (Exception)
      {
        return false;
      }
      if (range.Contains(trenner))
      {
        est = range.Split(new string[] { trenner, trenner1 }, StringSplitOptions.None);
        try
        {
          minVal = uint.Parse(est[0], nfi);
          maxVal = uint.Parse(est[1], nfi);
          if ((value >= minVal) && (value <= maxVal))
            isOk = true;
        }
        catch (Exception)
        {
        }
      }
      else
        isOk = true;
      if (isOk)
        intValue = value;
      return (isOk);
    }

    /// <summary>
    /// The whole text goes to Double.Parse with no cut at '.' or ','. The bounds are read as
    /// doubles with the same format.
    /// </summary>
    private bool ConvertToDouble(string text, string range, ref double doubleValue)
    {
      double value = 0;
      double minVal, maxVal;
      bool isOk = false;
      string[] est;
      string trenner = "...";
      string trenner1 = " ";

      try
      {
        value = Double.Parse(text, nfi);
      }
      catch (Exception)
      {
        return false;
      }

      if (range.Contains(trenner))
      {
        est = range.Split(new string[] { trenner, trenner1 }, StringSplitOptions.None);
        try
        {
          minVal = Double.Parse(est[0], nfi);
          maxVal = Double.Parse(est[1], nfi);
          if ((value >= minVal) && (value <= maxVal))
            isOk = true;
        }
        catch (Exception)
        {
        }
      }
      else
        isOk = true;
      if (isOk)
        doubleValue = value;
      return (isOk);
    }
  }
}
