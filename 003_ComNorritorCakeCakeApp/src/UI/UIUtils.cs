using Com.Norritor.Cake.CakeApp.Utilities;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;

namespace Com.Norritor.Cake.CakeApp.UI
{
    public static class UIUtils
    {
    public const string SettingsSubPath = "/Norritor/CAKE";

    public static Color Greyify(this Color c, bool addGrey)
    {
      if (!addGrey)
      {
        return c;
      }
      // Moves each channel halfway towards 192, for example 0 becomes 96 and 255 becomes 223,
      // giving a paler version of the colour.
      return Color.FromArgb(192 + (c.R - 192) / 2, 192 + (c.G - 192) / 2, 192 + (c.B - 192) / 2);
    }
    /// <summary>
    /// Mono's data bindings follow only "&lt;Property&gt;Changed" events, not INotifyPropertyChanged,
    /// so on Mono each binding of the control and its children to such a source rereads its value
    /// when the source reports a change of that property (or of all properties).
    /// </summary>
    public static void FollowPropertyChanged(this Control control)
    {
      if (Type.GetType("Mono.Runtime") == null)
      {
        return;
      }
      foreach (Binding binding in control.DataBindings)
      {
        if (binding.DataSource is INotifyPropertyChanged source)
        {
          string field = binding.BindingMemberInfo.BindingField;
          source.PropertyChanged += (_, e) =>
          {
            if (e.PropertyName == null || e.PropertyName == field)
            {
              if (control.InvokeRequired) control.BeginInvoke(new Action(binding.ReadValue)); else binding.ReadValue();
            }
          };
        }
      }
      foreach (Control child in control.Controls)
      {
        child.FollowPropertyChanged();
      }
    }

    /// <summary>
    /// Starts the process, which opens a document through the shell. Mono cannot shell-execute a
    /// document, so there xdg-open opens it.
    /// </summary>
    public static void StartDocument(this Process process)
    {
      if (Type.GetType("Mono.Runtime") != null)
      {
        process.StartInfo = new ProcessStartInfo("xdg-open", "\"" + process.StartInfo.FileName + "\"");
      }
      process.Start();
    }

    /// <summary>
    /// reads the Description(string) attribute of an enum and returns String value
    /// </summary>
    public static string GetDescription(this IConvertible currentEnum)
    {
      var field = currentEnum.GetType().GetField(currentEnum.ToString());
      var desc = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
      return desc == null ? currentEnum.ToString() : desc.Description;
    }

    /// <summary>
    /// A fit name without a data set part never matches, not even a null data set name.
    /// </summary>
    public static bool FitMatchesDataSet(string fitName, string dataSetName)
    {
      var identifier = new UniqueFitIdentifier(fitName);
            if (identifier.DataSet == null)
            {
                return false;
            }
      return dataSetName == identifier.DataSet;
        }
    }
}
