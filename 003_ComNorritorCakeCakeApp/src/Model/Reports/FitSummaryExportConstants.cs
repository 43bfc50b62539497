/*
 * A marker for failed fits, and a note that embeds it through a constant interpolated string.
 */
namespace Com.Norritor.Cake.CakeApp.Model.Reports
{
    internal class FitSummaryExportConstants
    {
        public const string FitFailedIndicator = "†";
        public const string FitFailedWarningText = $"Note: some exported fits did not complete successfully. These are indicated by a \"{FitFailedIndicator}\".";
    }
}
