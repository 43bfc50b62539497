/*
 * Parses the [SystemParameters] section line by line, setting one numeric field of the model's
 * system parameters for each recognised "name: value" line. The "SystemParameter: name value" form
 * is unwrapped into the same name and value before dispatch. Blank lines, lines with no name
 * before a colon, and unknown names are ignored. A recognised name with a non-numeric value
 * throws. Complete does nothing, so each line takes effect as soon as it is read.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.IO;

[SuppressMessage("Globalization", "CA1305:Specify IFormatProvider",
         Justification = "This class is used only within the legacy loader codepath")]
public class SystemParametersReader : IReader
{
    /// <summary>
    /// Tab or space separates the name from the value in the SystemParameter form.
    /// </summary>
    private static readonly char[] SplitSeparators = { '\t', ' ' };
    private DataModel Model { get; }

    public SystemParametersReader(DataModel model)
    {
        Model = model;
    }

    public void ReadLine(string line)
    {
        if (string.IsNullOrWhiteSpace(line)) {
            return;
        }

        int paramTextIndex = line.IndexOf(':');
        // A colon at index 0 leaves no name, so such a line is skipped just like a line with no
        // colon.
        if (paramTextIndex <= 0) {
            return;
        }
        // Turns a failed parse into an InvalidDataException that quotes the rejected text.
        double EnsureNumeric(string s) {
            if (nm(s, out var n)) {
                return n;
            } else {
                throw new InvalidDataException("Invalid numeric value: '" + s + "'");
            }
        }

        var param = line.Substring(0, paramTextIndex).Trim();
        var paramValueText = line.Substring(paramTextIndex + 1).Trim();
        if (string.Equals(param, "SystemParameter", StringComparison.OrdinalIgnoreCase))
        {
            // Supported historical format: "SystemParameter: G 1450.0"
            var subParts = paramValueText.Split(SplitSeparators, 2, StringSplitOptions.RemoveEmptyEntries);
            // The split yields at most two pieces, so "G 1450.0 extra" gives the value "1450.0
            // extra", which then fails the numeric check. A name with no value is skipped
            // silently.
            if (subParts.Length != 2)
            {
                return;
            }
            param = subParts[0].Trim();
            paramValueText = subParts[1].Trim();
        }

        // Names are compared case-sensitively with the SystemParameters constants. An unmatched
        // name changes nothing.
        switch (param)
        {
            case SystemParameters.SedimentMassText: // "G"
                Model.SystemParameters.SedimentMass = EnsureNumeric(paramValueText);
                break;
            case SystemParameters.ColumnSedRatioText:
                Model.SystemParameters.ColumnSedRatio = EnsureNumeric(paramValueText);
                break;
            case SystemParameters.WaterColumnVolumeText:
                Model.SystemParameters.WaterColumnVolume = EnsureNumeric(paramValueText);
                break;
            case SystemParameters.WaterPoreVolumeText:
                Model.SystemParameters.WaterPoreVolume = EnsureNumeric(paramValueText);
                break;
            case SystemParameters.OrganicCarbonText:
                Model.SystemParameters.OrganicCarbon = EnsureNumeric(paramValueText);
                break;
            case SystemParameters.KocText:
                Model.SystemParameters.Koc = EnsureNumeric(paramValueText);
                break;
        }
    }

    public void Complete()
    {

    }

    /// <summary>
    /// Reads invariant-culture numbers with an exponent or thousands separators allowed, so
    /// "1,450.5" reads as 1450.5.
    /// </summary>
    internal static bool nm(string s, out double result)
    {
        return double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result);
    }
}
