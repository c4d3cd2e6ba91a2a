// Stand-in for the maker's library obmeno.PaL, which is not available here. It keeps the code,
// line symbol and point symbol tables as XML files with one element per entry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace obmeno.PaL
{
  public class CL_obmenoCode
  {
    public CL_obmenoCode(string code) { this.Code = code; }
    public string Code { get; set; }
  }

  public class CL_obmenoCodeCollection
  {
    public Dictionary<string, CL_obmenoCode> DGMEntries { get; } = new Dictionary<string, CL_obmenoCode>();

    public void LoadCodeTableFromFile(string path)
    {
      this.DGMEntries.Clear();
      foreach (XElement entry in TableFile.Load(path))
        this.DGMEntries.Add((string)entry.Attribute("Key"), new CL_obmenoCode((string)entry.Attribute("Code")));
    }

    public bool SaveCodeTableToFile(string path)
    {
      return TableFile.Save(path, this.DGMEntries.Select(kvp => TableFile.Entry(kvp.Key, new XAttribute("Code", kvp.Value.Code))));
    }
  }

  /// <summary>
  /// One colour, read and written whole (Argb) or by channel.
  /// </summary>
  public class CL_obmenoColor
  {
    public int Argb { get; set; }
    public byte Alpha { get { return this.GetChannel(24); } set { this.SetChannel(24, value); } }
    public byte Red { get { return this.GetChannel(16); } set { this.SetChannel(16, value); } }
    public byte Green { get { return this.GetChannel(8); } set { this.SetChannel(8, value); } }
    public byte Blue { get { return this.GetChannel(0); } set { this.SetChannel(0, value); } }

    private byte GetChannel(int shift) { return (byte)(this.Argb >> shift); }
    private void SetChannel(int shift, byte value) { this.Argb = (this.Argb & ~(0xFF << shift)) | (value << shift); }
  }

  public class CL_obmenoLineSymbol
  {
    public string Code { get; set; } = string.Empty;
    public string Layername { get; set; } = string.Empty;
    public string Colorname { get; set; } = string.Empty;
    public string Linetype { get; set; } = string.Empty;
    public string PathRelative_Pic { get; set; } = string.Empty;
    public string Symbol { get; set; } = string.Empty;
    public double Width { get; set; }
    public CL_obmenoColor gtcColor { get; } = new CL_obmenoColor();
  }

  public class CL_obmenoLineSymbolCollection
  {
    public Dictionary<string, CL_obmenoLineSymbol> Entries { get; } = new Dictionary<string, CL_obmenoLineSymbol>();

    /// <summary>
    /// The table read by the last load: the collection itself.
    /// </summary>
    public CL_obmenoLineSymbolCollection UserSymbolTable { get { return this; } }

    public void LoadUserSymbolTableFromFile(string path)
    {
      this.Entries.Clear();
      foreach (XElement entry in TableFile.Load(path))
      {
        CL_obmenoLineSymbol line = new CL_obmenoLineSymbol()
        {
          Code = (string)entry.Attribute("Code"),
          Layername = (string)entry.Attribute("Layername"),
          Colorname = (string)entry.Attribute("Colorname"),
          Linetype = (string)entry.Attribute("Linetype"),
          PathRelative_Pic = (string)entry.Attribute("PathRelative_Pic"),
          Symbol = (string)entry.Attribute("Symbol"),
          Width = (double)entry.Attribute("Width"),
        };
        line.gtcColor.Argb = (int)entry.Attribute("Argb");
        this.Entries.Add((string)entry.Attribute("Key"), line);
      }
    }

    public bool SaveLineTableToFile(string path)
    {
      return TableFile.Save(path, this.Entries.Select(kvp => TableFile.Entry(kvp.Key,
        new XAttribute("Code", kvp.Value.Code),
        new XAttribute("Layername", kvp.Value.Layername),
        new XAttribute("Colorname", kvp.Value.Colorname),
        new XAttribute("Linetype", kvp.Value.Linetype),
        new XAttribute("PathRelative_Pic", kvp.Value.PathRelative_Pic),
        new XAttribute("Symbol", kvp.Value.Symbol),
        new XAttribute("Width", kvp.Value.Width),
        new XAttribute("Argb", kvp.Value.gtcColor.Argb))));
    }
  }

  public class CL_obmenoPointSymbol
  {
    public string Code { get; set; } = string.Empty;
    public string Layername { get; set; } = string.Empty;
    public string PathRelative_Pic { get; set; } = string.Empty;
    public string PathRelative_Symbol { get; set; } = string.Empty;
    public double Scale { get; set; }

    /// <summary>
    /// Folder of the table the symbol was loaded from; the relative paths are resolved against it.
    /// </summary>
    internal string TableFolder { get; set; } = string.Empty;

    public string FullFileName_Pic { get { return Path.Combine(this.TableFolder, this.PathRelative_Pic); } }
    public string FullFilename { get { return Path.Combine(this.TableFolder, this.PathRelative_Symbol); } }
  }

  public class CL_obmenoPointSymbolCollection
  {
    public Dictionary<string, CL_obmenoPointSymbol> Items { get; } = new Dictionary<string, CL_obmenoPointSymbol>();

    /// <summary>
    /// The table read by the last load: the collection itself.
    /// </summary>
    public CL_obmenoPointSymbolCollection UserSymbolTable { get { return this; } }

    public void LoadUserSymbolTableFromFile(string path)
    {
      this.Items.Clear();
      string folder = Path.GetDirectoryName(Path.GetFullPath(path));
      foreach (XElement entry in TableFile.Load(path))
      {
        this.Items.Add((string)entry.Attribute("Key"), new CL_obmenoPointSymbol()
        {
          Code = (string)entry.Attribute("Code"),
          Layername = (string)entry.Attribute("Layername"),
          PathRelative_Pic = (string)entry.Attribute("PathRelative_Pic"),
          PathRelative_Symbol = (string)entry.Attribute("PathRelative_Symbol"),
          Scale = (double)entry.Attribute("Scale"),
          TableFolder = folder,
        });
      }
    }

    public bool SavePointTableToFile(string path)
    {
      return TableFile.Save(path, this.Items.Select(kvp => TableFile.Entry(kvp.Key,
        new XAttribute("Code", kvp.Value.Code),
        new XAttribute("Layername", kvp.Value.Layername),
        new XAttribute("PathRelative_Pic", kvp.Value.PathRelative_Pic),
        new XAttribute("PathRelative_Symbol", kvp.Value.PathRelative_Symbol),
        new XAttribute("Scale", kvp.Value.Scale))));
    }
  }

  /// <summary>
  /// A table file: a root element with one "Entry" element per entry, its key and fields as
  /// attributes. XAttribute writes and reads numbers in the invariant culture.
  /// </summary>
  internal static class TableFile
  {
    internal static XElement Entry(string key, params XAttribute[] fields)
    {
      return new XElement("Entry", new XAttribute("Key", key), fields);
    }

    internal static IEnumerable<XElement> Load(string path)
    {
      return XDocument.Load(path).Root.Elements("Entry");
    }

    /// <summary>
    /// Creates the file's folder when it is missing. Returns false where the file can't be written.
    /// </summary>
    internal static bool Save(string path, IEnumerable<XElement> entries)
    {
      try
      {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        new XDocument(new XElement("Table", entries)).Save(path);
        return true;
      }
      catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
      {
        return false;
      }
    }
  }
}
