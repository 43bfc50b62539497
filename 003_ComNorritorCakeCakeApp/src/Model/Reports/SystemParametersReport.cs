/*
 * Builds an RTF values table of a system's parameters through TableGenerator.MakeValuesTable, with
 * one row per named quantity and its unit.
 */
using System.Globalization;

namespace Com.Norritor.Cake.CakeApp.Model.Reports
{
    public static class SystemParametersReport
    {
        public static string MakeSystemParametersTable(SystemParameters sysParam, CultureInfo locale)
        {
            // IsImplicit makes the formatter wrap a row in a {\cf1 ...} colour group. It is set
            // for the five derived quantities, and for V_pw only when no water pore volume was
            // provided.
            var items = new Dictionary<string, ModelParam>
            {
                ["G (g)"] = new(sysParam.SedimentMass) { IsImplicit = false },
                ["V_wc/V_sed (n.d.)"] = new(sysParam.ColumnSedRatio) { IsImplicit = false },
                ["V_wc (ml)"] = new(sysParam.WaterColumnVolume) { IsImplicit = false },
                ["V_pw (ml)"] = new(sysParam.EffectiveWaterPoreVolume) { IsImplicit = !sysParam.IsWaterPoreVolumeProvided },
                ["OC (%)"] = new(sysParam.OrganicCarbon) { IsImplicit = false },
                ["K_OC (ml/g)"] = new(sysParam.Koc) { IsImplicit = false },
                ["V_sed (ml)"] = new(sysParam.Vsed) { IsImplicit = true },
                ["ρ (g/ml)"] = new(sysParam.Rho) { IsImplicit = true },
                ["θ (n.d.)"] = new(sysParam.Theta) { IsImplicit = true },
                ["K_d (ml/g)"] = new(sysParam.Kd) { IsImplicit = true },
                ["β (n.d.)"] = new(sysParam.Beta) { IsImplicit = true },
            };

            // The false flag is forwarded to StringFormatter.RenderInitialValueForInitialsTable
            // for every row; the columns are Parameter and Value.
            return TableGenerator.MakeValuesTable(items, locale, false);
        }
    }
}
