/*
 * Writes the [SystemParameters] section body as one "name: value" line per parameter. Numbers use
 * the invariant culture, so the reader's invariant parse gets the same values back on any machine
 * locale.
 */
using System.Globalization;
using System.Text;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.IO;

/// <summary>
/// Writes system parameters to CAKE file
/// </summary>
public class SystemParametersWriter : IWriter {
    public SystemParametersWriter(DataModel model) 
    {
        Model = model;
    }
    public DataModel Model { get; }

    public string Write()
    {
        var p = Model.SystemParameters;
        var textBuilder = new StringBuilder();
        textBuilder.AppendLine($"{SystemParameters.SedimentMassText}: {p.SedimentMass.ToString(CultureInfo.InvariantCulture)}");
        textBuilder.AppendLine($"{SystemParameters.ColumnSedRatioText}: {p.ColumnSedRatio.ToString(CultureInfo.InvariantCulture)}");
        textBuilder.AppendLine($"{SystemParameters.WaterColumnVolumeText}: {p.WaterColumnVolume.ToString(CultureInfo.InvariantCulture)}");
        // Water pore volume is written only when it is provided. On load, a missing line leaves
        // the model's current value unchanged.
        if (p.IsWaterPoreVolumeProvided) {
            textBuilder.AppendLine($"{SystemParameters.WaterPoreVolumeText}: {p.WaterPoreVolume.ToString(CultureInfo.InvariantCulture)}");
        }
        textBuilder.AppendLine($"{SystemParameters.OrganicCarbonText}: {p.OrganicCarbon.ToString(CultureInfo.InvariantCulture)}"); 
        textBuilder.AppendLine($"{SystemParameters.KocText}: {p.Koc.ToString(CultureInfo.InvariantCulture)}");
        return textBuilder.ToString();
    }
}
