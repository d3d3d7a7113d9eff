/*
 * Keeps application settings in an XML file. PersistInfo holds three sets of project settings with
 * initializer defaults, and PersistApplInfo loads and stores them through an XmlSerializer via its
 * public persistInfo field. Load replaces persistInfo only when the file exists and parses, so the
 * defaults survive a first run.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ZenlaDex
{
  [Serializable]
  public class PersistInfo
  {
    /// <summary>
    /// XmlSerializer writes and reads only public members like these, so a new setting must stay
    /// public to be persisted.
    /// </summary>
    public string      workPath      = @"c:\work_v\cronos_15_x86";

    public string      project_1     = "CynerixEinlegen";
    public string      initPpName_1  = "robipos.ptd";
    public string      labelText_1   = "Fügen und ausrichten";
    public int         sizeX_1       = 648;
    public int         sizeY_1       = 312;
    public int		   panelHeight_1 = 312;

    public string      project_2     = "CynerixLadenStift";
    public string      initPpName_2  = "stift.ptd";
    public string      labelText_2   = "Stift holen";
    public int         sizeX_2       = 301;
    public int         sizeY_2       = 150;
    public int		   panelHeight_2 = 312;
     
    public string      project_3     = "CynerixLadenHelix";
    public string      initPpName_3  = "helix.ptd";
    public string      labelText_3   = "Helix holen";
    public int         sizeX_3       = 301;
    public int         sizeY_3       = 150;
    public int		   panelHeight_3 = 312;
  }

  public class PersistApplInfo
  {
    private XmlSerializer aFormatter = new XmlSerializer(typeof(PersistInfo));
    private string fileName = "persistInfo.xml";
    public  PersistInfo     persistInfo = new PersistInfo();

    public void Load()
    {
      try
      {        
        // A missing file throws FileNotFoundException here, which is ignored, and persistInfo
        // keeps its current values. XML that does not fit PersistInfo makes Deserialize throw
        // InvalidOperationException, which is also ignored.
        XmlReader reader = XmlReader.Create(fileName);
        try
        {
          persistInfo = (PersistInfo)aFormatter.Deserialize(reader);
        }
        catch (InvalidOperationException)
        {
        }

        reader.Close();

      }
      catch (FileNotFoundException)
      {
      }
    }

    public void Store()
    {
      try
      {
        // XmlWriter.Create replaces any existing file at fileName.
        XmlWriter writer = XmlWriter.Create(fileName);
        try
        {
          aFormatter.Serialize(writer, persistInfo);
        }
        catch (InvalidOperationException)
        {
        }

        writer.Close();

      }
      catch (FileNotFoundException)
      {
      }
    }
    /// <summary>
    /// Changes the file used by later Load and Store calls; it does not reload anything.
    /// </summary>
    public string InfoFileName
    {
      get
      {
        return fileName;
      }
      set
      {
        fileName = value;
      }
    }
  }
}
