/*
 * Keeps a list of recently used file paths, newest first, and reads and writes it as a text file
 * with one path per line. It shows the list as numbered items inside a drop-down menu. UsedFile
 * moves a path to the front, rebuilds the menu and saves the file, and clicking a menu item raises
 * ItemSelected with that item's full path. Attach calls Detach first, and Detach removes every
 * item whose name starts with the shared prefix, including both separators, so rebuilding never
 * duplicates entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using static System.Environment;

namespace Com.Norritor.Cake.CakeApp.UI
{
  public class MostRecentlyUsed
  {
    public delegate void MruEventHandler(object sender, MruEventArgs e);

    public event MruEventHandler ItemSelected;

    public MostRecentlyUsed(ToolStripMenuItem menu, ToolStripItem before)
    {
      SaveLimit = 50;
      File = GetFolderPath(SpecialFolder.LocalApplicationData) + UIUtils.SettingsSubPath + "/MRU.txt";
      Names = new List<string>();
      if (System.IO.File.Exists(File))
      {
        using (var stream = new StreamReader(File))
        {
          string name;
          while ((name = stream.ReadLine()) != null)
          {
            Names.Add(name);
          }
        }
      }
      this.menu = menu;
      this.before = before;
      Attach();
    }

    public List<string> Names { get; }

    public string File { get; }

    public int SaveLimit { get; set; }

    public void Attach()
    {
      Detach();
      if (menu == null)
      {
        return;
      }
      // Items go just before 'before'; when it is null or not in the drop-down, they are appended
      // at the end.
      var index = before == null ? -1 : menu.DropDownItems.IndexOf(before);
      if (index < 0)
      {
        index = menu.DropDownItems.Count;
      }
      ToolStripItem separator = new ToolStripSeparator()
      {
        Name = MruSeparatorName,
        Visible = Names.Count > 0
      };
      menu.DropDownItems.Insert(index, separator);
      index++;
      for (var i = 0; i < Names.Count && i < DisplayLimit; i++)
      {
        var text = (i + 1) + " " + System.IO.Path.GetFileName(Names[i]);
        // Only the first nine get an ampersand, which makes their digit a keyboard accelerator: a
        // Names[0] of C:\a\b.cake becomes "&1 b.cake".
        if (i < 9)
        {
          text = "&" + text;
        }
        var item = new ToolStripMenuItem(text)
        {
          Name = MruItemPrefix + Names[i],
          Tag = Names[i]
        };
        item.Click += (s, e) =>
        {
          var mruItem = (ToolStripMenuItem)s;
          ItemSelected?.Invoke(this, new MruEventArgs((string)mruItem.Tag));
        };
        menu.DropDownItems.Insert(index, item);
        index++;
      }
      // A closing separator is added only when the items sit before an ordinary item, which keeps
      // the two apart.
      if (this.before != null && !(this.before is ToolStripSeparator))
      {
        separator = new ToolStripSeparator()
        {
          Name = MruSeparatorName + "_end"
        };
        menu.DropDownItems.Insert(index, separator);
      }
    }

    public void Detach()
    {
      if (menu == null)
      {
        return;
      }
      // Walks backwards so the positions still to be visited stay valid if disposing an item takes
      // it out of the collection.
      for (var i = menu.DropDownItems.Count - 1; i >= 0; i--)
      {
        if (menu.DropDownItems[i].Name.StartsWith(MruItemPrefix, StringComparison.InvariantCulture))
        {
          menu.DropDownItems[i].Dispose();
        }
      }
    }

    public void Save()
    {
      var directory = System.IO.Path.GetDirectoryName(File) ?? throw new InvalidOperationException("File name was not parseable.");
      Directory.CreateDirectory(directory);
      using (var writer = new StreamWriter(File))
      {
        foreach (var name in Names)
        {
          writer.WriteLine(name);
        }
      }
    }

    public void UsedFile(string file)
    {
      // Removing first keeps the path listed once, at index 0.
      Names.Remove(file);
      Names.Insert(0, file);
      Attach();
      Save();
    }

    private const int DisplayLimit = 10;
    private const string MruItemPrefix = "_mru_menuitem_";
    private const string MruSeparatorName = "_mru_menuitem_separator";

    private readonly ToolStripMenuItem menu;
    private readonly ToolStripItem before;
  }

  public class MruEventArgs
  {
    public MruEventArgs(string filename)
    {
      Filename = filename;
    }

    public string Filename { get; }
  }
}
