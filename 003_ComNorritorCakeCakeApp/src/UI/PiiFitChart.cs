/*
 * Colours a fit chart's series by the suffix of each compartment name, after the base class has
 * set up the chart. Names ending in _W, _S or _Total each get a fixed colour, and every other
 * compartment keeps the colour it already had.
 */
using Com.Norritor.Cake.CakeApp.Model;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;

namespace Com.Norritor.Cake.CakeApp.UI
{
  public class PiiFitChart : FitChart
  {
    public PiiFitChart(DataModel model, Chart chart, List<string> compartments, FitChartMode mode, IEnumerable<FitMetCurve> curves) :
        base(model, chart, compartments, mode, curves)
    {
      for (var i = 0; i < Compartments.Count; i++)
      {
        var name = Compartments[i];
        // In AllCurves mode each compartment owns two adjacent series, so compartment 3 colours
        // series 6 and 7; otherwise compartment i owns series i alone.
        if (mode == FitChartMode.AllCurves)
        {
          var d0 = i * 2;
          var d1 = d0 + 1;
          // Only the first matching suffix applies, and both series of a pair always get the same
          // colour.
          if (name.EndsWith("_W", System.StringComparison.InvariantCulture))
          {
            Chart.Series[d0].Color = WaterColour;
            Chart.Series[d1].Color = WaterColour;
          }
          else if (name.EndsWith("_S", System.StringComparison.InvariantCulture))
          {
            Chart.Series[d0].Color = SedimentColour;
            Chart.Series[d1].Color = SedimentColour;
          }
          else if (name.EndsWith("_Total", System.StringComparison.InvariantCulture))
          {
            Chart.Series[d0].Color = TotalColour;
            Chart.Series[d1].Color = TotalColour;
          }
        }
        else
        {
          var d0 = i;
          if (name.EndsWith("_W", System.StringComparison.InvariantCulture))
          {
            Chart.Series[d0].Color = WaterColour;
          }
          else if (name.EndsWith("_S", System.StringComparison.InvariantCulture))
          {
            Chart.Series[d0].Color = SedimentColour;
          }
          else if (name.EndsWith("_Total", System.StringComparison.InvariantCulture))
          {
            Chart.Series[d0].Color = TotalColour;
          }
        }
      }
    }

    private static readonly Color WaterColour = Color.FromArgb(0, 117, 220);
    private static readonly Color SedimentColour = Color.FromArgb(150, 75, 0);
    private static readonly Color TotalColour = Color.FromArgb(0, 0, 0);
  }
}
