/*
 * Keeps a control's position and size as nullable values and moves them between the control and a
 * per-name text file of Key=value lines under the local application data folder. The constructor
 * and CopyFrom capture the control, and Save writes the file. Load followed by ApplyTo restores a
 * saved layout, and ApplyTo leaves the control's own value for any key the file lacked.
 */
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using static System.Environment;

namespace Com.Norritor.Cake.CakeApp.UI
{
  public class FormSettings
  {
    public FormSettings(Control c)
    {
      CopyFrom(c);
    }

    public string Name { get; set; }

    /// <summary>
    /// Built from Name, so it follows the last CopyFrom; a control named MainForm maps to
    /// MainForm-settings.txt inside the settings subpath.
    /// </summary>
    public string Filename =>
        GetFolderPath(SpecialFolder.LocalApplicationData) + UIUtils.SettingsSubPath + "/" + Name + "-settings.txt";

    public void CopyFrom(Control c)
    {
      left = c.Left;
      top = c.Top;
      width = c.Width;
      height = c.Height;
      Name = c.Name;
    }

    public void ApplyTo(Control c)
    {
      if (left.HasValue)
      {
        c.Left = left.Value;
      }
      if (top.HasValue)
      {
        c.Top = top.Value;
      }
      if (width.HasValue)
      {
        c.Width = width.Value;
      }
      if (height.HasValue)
      {
        c.Height = height.Value;
      }
    }

    /// <summary>
    /// Returns false only when the file is missing. Lines without '=' are skipped and unknown keys
    /// are ignored, but the value is parsed before the key is checked, so any line with '=' must
    /// hold an invariant-culture integer or the parse throws.
    /// </summary>
    public bool Load()
    {
      if (!File.Exists(Filename))
      {
        return false;
      }
      using (var reader = new StreamReader(Filename))
      {
        string kvp;
        while ((kvp = reader.ReadLine()) != null)
        {
          var parts = kvp.Split('=');
          if (parts.Length < 2)
          {
            continue;
          }
          var v = int.Parse(parts[1], CultureInfo.InvariantCulture);
          switch (parts[0])
          {
            case "Left":
              left = v;
              break;
            case "Top":
              top = v;
              break;
            case "Width":
              width = v;
              break;
            case "Height":
              height = v;
              break;
          }
        }
      }
      return true;
    }

    public void Save()
    {
      var directory = System.IO.Path.GetDirectoryName(Filename);
      if (directory != null)
        Directory.CreateDirectory(directory);
      using (var writer = new StreamWriter(Filename))
      {
        writer.WriteLine("Left=" + left?.ToString(CultureInfo.InvariantCulture));
        writer.WriteLine("Top=" + top?.ToString(CultureInfo.InvariantCulture));
        writer.WriteLine("Width=" + width);
        writer.WriteLine("Height=" + height);
      }
    }

    private int? left;
    private int? top;
    private int? width;
    private int? height;
  }
}
