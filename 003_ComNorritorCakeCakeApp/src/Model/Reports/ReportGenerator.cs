/*
 * Builds the RTF text of a kinetic fit report. Static helpers produce a sequence's header and
 * footer and wrap a finished body into a full document with page setup, stylesheet, title block
 * and end notes. An instance holds one step's model, initial state, results and options, and
 * GenerateRtf renders that step's body. GenerateRtf appends sections to one StringBuilder in a
 * fixed order: heading and comments, water/sediment system parameters, charts, initial values,
 * estimated values, then data statistics and tables. Numbers are formatted with ReportLocale.
 * Rendering the charts can open a modal warning dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Model.TopologyImage;
using Com.Norritor.Cake.CakeApp.UI;
using Com.Norritor.Cake.CakeApp.Utilities;

namespace Com.Norritor.Cake.CakeApp.Model.Reports
{
   /// <summary>
   /// Static members take everything they need as arguments and can be used without an instance;
   /// instance members read the fields set in the constructor.
   /// </summary>
   public class ReportGenerator
   {
      /// <summary>
      /// Orders compartment names in the reference, statistics, decay-times and
      /// observed-versus-predicted tables; being static, one comparer is shared by every generator.
      /// </summary>
      private static readonly ParentThenAlphabeticallyComparer CompartmentNameComparer =
         new();

      /// <summary>
      ///    RTF header that must be used at the beginning of any RTF document
      /// </summary>
      public const string RtfHeader =
         "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang2057\\fs20\\uc1{\\fonttbl{\\f0\\froman Times New Roman;}{\\f1\\fswiss Arial;}{\\f2\\fmodern Courier New;}{\\f3\\froman\\fcharset2Symbol;}}{\\colortbl\\red0\\green0\\blue0;\\red140\\green140\\blue140;\\red255\\green0\\blue0;}\n";

      /// <summary>
      /// Study configuration; supplies time and measurement units, the decay-time threshold and the
      /// study texts used in table headers.
      /// </summary>
      private readonly DataModel model;
      /// <summary>
      /// Model state at the start of the step; its model type selects the water/sediment handling,
      /// and its implicit flow-fraction map drives the derived flow-fraction rows and the sink
      /// suggestion.
      /// </summary>
      private readonly Compartment initialModelState;
      /// <summary>
      /// Fit outcome read by every section; GenerateRtfCharts also writes its
      /// InapplicableCompartmentsWarningAlreadyShown flag.
      /// </summary>
      private readonly FitResults results;
      /// <summary>
      /// Only read for the optimiser type, which picks the sum-of-squares label and gates the MCMC
      /// seed line.
      /// </summary>
      private readonly FitOptions options;

      /// <summary>
      /// Built from the same model and results, so the charts describe the same step as the tables.
      /// </summary>
      private readonly ChartGenerator chartGenerator;

      /// <summary>
      ///    Constructor
      /// </summary>
      /// <param name="model">Configuration being fitted</param>
      /// <param name="initialModelState">Initial model state</param>
      /// <param name="results">Fit results</param>
      /// <param name="options">Fit options</param>
      /// <param name="locale">The Culture in which to format numbers (for example sigmas).</param>
      public ReportGenerator(DataModel model, Compartment initialModelState, FitResults results, FitOptions options, CultureInfo locale)
      {
         this.model = model;
         this.initialModelState = initialModelState;
         this.results = results;
         chartGenerator = new ChartGenerator(model, results);
         this.options = options;

         ReportLocale = locale;
      }

      /// <summary>
      /// Read each time a section is rendered, so assigning it between GenerateRtf calls changes
      /// number formatting in later output.
      /// </summary>
      public CultureInfo ReportLocale { get; set; }

      /// <summary>
      /// Builds a sequence's preamble: an optional level-1 heading, a model setup paragraph with
      /// topology image, optimiser summary and extra-solver setting, and, unless any step is an EPA
      /// fit, a table of the sequence's starting parameters. Only default-study and water/sediment
      /// model types can be drawn; any other type throws InvalidOperationException and nothing is
      /// returned.
      /// </summary>
      public static string GetSequenceHeader(CompletedFitSequence seq, CultureInfo locale, bool showDataSetName = true)
      {
         // A null sequence throws ArgumentNullException before any text is built.
         if (seq == null) throw new ArgumentNullException(nameof(seq));

         StringBuilder sb = new StringBuilder();
         if (showDataSetName)
         {
            sb.AppendLine(StringFormatter.WrapAsHeading(seq.DisplayName, 1));
         }

         // Assigned by both drawing branches; the remaining branch throws, so ImageGenerator
         // always receives a drawn stream.
         MemoryStream? ms;
         if (ModelTypeHelper.IsDefaultStudyModel(seq.InitialModelState.Model.Type))
         {
            // Default study models draw the whole flattened compartment tree.
            ms = TopologyImageGenerator.DrawTopology(
               seq.InitialModelState.FlattenedTree, new TopologyGraphicsProvider());
         }
         else if (ModelTypeHelper.IsWaterSedimentStudyModel(seq.InitialModelState.Model.Type))
         {
            // Show exported compartment names within the water/sediment PII topology image when available.
            Dictionary<string, string>? map = seq.Model?.ComponentNameMap;
            // The water/sediment picture always shows just these two fixed compartments; they keep
            // these internal names, and only their labels come from the map.
            string parentWName = "Parent_W";
            string parentSName = "Parent_S";

            // Falls back to the internal name when the sequence has no model, no map or no entry.
            // Example: a map holding Parent_W to Water labels the water box Water, while a missing
            // Parent_S entry leaves the label Parent_S.
            string displayParentWName = map != null && map.TryGetValue(parentWName, out string? pw) ? pw : parentWName;
            string displayParentSName = map != null && map.TryGetValue(parentSName, out string? ps) ? ps : parentSName;

            IEnumerable<IDrawableCompartment> comps =
            [
               new Compartment(parentWName, seq.InitialModelState.Model) { ExportedName = displayParentWName },
               new Compartment(parentSName, seq.InitialModelState.Model) { ExportedName = displayParentSName }
            ];
            ms = PiiTopologyImageGenerator.DrawTopology(comps, new PiiTopologyGraphicsProvider());
         }
         else
         {
            throw new InvalidOperationException("Unsupported model type for topology image generation.");
         }

         // Converts the drawn stream into RTF picture text, which is placed inline in the setup
         // paragraph.
         string image = ImageGenerator.GetImageRtf(ms);

         // The optimiser line calls OptimiserText, so an unsupported optimiser type throws here.
         sb.AppendLine("{" + StringFormatter.StyleText(4) + "Model Setup:\\par}" +
                       "Topology:\\line" +
                       image +
                       "\\line " +
                       "Optimiser: " + seq.Options.OptimiserType.ToString() + " (" + OptimiserText(seq.Options) + ")\\line " +
                       "Extra Solver Option: " + UIUtils.GetDescription(seq.Options.UseExtraSolver) + "\\par");

         if (seq.InitialModelState != null)
         {
            // All returns true for an empty step list, so a sequence with no steps still gets the
            // table.
            if (seq.Steps.All(x => !x.IsEpaFit))
            {
               sb.Append("{" + StringFormatter.StyleText(4) + "Initial Values of Sequence Parameters:\\par}");
               Dictionary<string, ModelParam> initialValues = [];
               seq.InitialModelState.SaveParameterStateTo(initialValues);
               // && binds tighter than ||, so the flag is true when automatic IORE parameters are
               // on for an IORE model or the automatic breakpoint is on for a hockey-stick model;
               // MakeInitialsTable receives it.
               bool adjustInitialValues = seq.Options.UseAutomaticIoreParameters &&
                                          seq.InitialModelState.Model.Type == ModelType.IORE
                                          ||
                                          seq.Options.UseAutomaticHockeyStickBreakPoint &&
                                          seq.InitialModelState.Model.Type == ModelType.HS;
               sb.Append(TableGenerator.MakeInitialsTable(initialValues, locale, adjustInitialValues));
            }
         }
         return sb.ToString();
      }
      
      /// <summary>
      /// Produces an End Notes paragraph with the generator version and R version stored on the
      /// sequence, both RTF-escaped; a null sequence throws ArgumentNullException.
      /// </summary>
      public static string GetSequenceFooter(CompletedFitSequence seq)
      {
         if (seq == null) throw new ArgumentNullException(nameof(seq));

         return "{" + StringFormatter.StyleText("End Notes") + "{\\b Sequence Creation Information: \\b0}\\line Fit generated by CAKE version " +
            StringFormatter.EscapeRtf(seq.GeneratorCakeVersion) + "\\line running on " +
            StringFormatter.EscapeRtf(seq.RVersion) +
            "\\par }\\n";
      }

      // Wraps a report RTF
      public static string WrapReport(string nakedRtf, CompletedFitSequence seq, DataModel model, string securityClassifier, CultureInfo culture, IDateTimeProvider dateTimeProvider)
      {
         // Turns a body fragment into a complete RTF document. RtfHeader opens the outer group;
         // page size, stylesheet, footer, title, study name, an optional sequence heading,
         // description, comments and dates come before the body, and the end notes come after it.
         // Only model is checked for null; seq may be null and then has no heading.
         if (model == null) throw new ArgumentNullException(nameof(model));

         StringBuilder sb = new StringBuilder();
         // The \footer destination holds the escaped security classifier, so it is repeated on
         // each printed page.
         sb.AppendLine(RtfHeader +
                       GetPageSizeRtf() +
                       StringFormatter.GetRtfStylesheet() +
                       "{\\footer" + StringFormatter.StyleText("Footer") + StringFormatter.EscapeRtf(securityClassifier) + "}");
         sb.AppendLine("{" + StringFormatter.StyleText(1) + "CAKE Kinetic Evaluation Report\\par}" +
                       "{" + StringFormatter.StyleText("Subtitle") + "Study: " + StringFormatter.EscapeRtf(model.StudyOptions.Name) + "\\par}" +
                       StringFormatter.StyleText(0));
         if (seq != null)
         {
            sb.AppendLine(StringFormatter.WrapAsHeading(seq.DisplayName, 1));
         }
         // An empty description still appends a blank source line; only non-empty text gets a
         // paragraph break.
         sb.AppendLine(model.StudyOptions.Description.Length > 0 ? StringFormatter.EscapeRtf(model.StudyOptions.Description) + "\\par " : string.Empty);
         if (model.StudyOptions.Comments.Length > 0)
         {
            sb.AppendLine(StringFormatter.EscapeRtf(model.StudyOptions.Comments) + "\\par ");
         }
         // Both dates use the culture's long date pattern and Unicode escaping, so month names
         // outside the 1252 code page declared in RtfHeader can be shown. The report date comes
         // from the injected provider, so a fixed provider gives repeatable output.
         sb.AppendLine(
            "Study date: " + StringFormatter.GetRtfUnicodeEscapedString(model.StudyOptions.Date.ToString(culture.DateTimeFormat.LongDatePattern, culture)) + "\\line " +
            "Report generated: " + StringFormatter.GetRtfUnicodeEscapedString(dateTimeProvider.GetCurrentDateTime().ToString(culture.DateTimeFormat.LongDatePattern, culture)) + "\\par ");
         // The body is inserted verbatim with no escaping, so it must already be RTF fragment
         // text.
         sb.Append(nakedRtf);

         // The trailing "}\n}" first closes the end-notes group and then the document group opened
         // by RtfHeader; a body with unbalanced braces would break this pairing.
         sb.AppendLine("{" + StringFormatter.StyleText("End Notes") + "{\\b Report Information:}\\line " +
                   "Report generated by CAKE version " + StringFormatter.EscapeRtf(VersionInfo.CakeVersion) + "\\line " +
                   "CAKE developed by the Applied and Computational Sciences team of Fentavio Engineering (formerly Mitetec); sponsored by Norritor\\line " +
                   "Runtime: " + StringFormatter.EscapeRtf(VersionInfo.NetVersion) + "\\par" +
                   "}\n}");
         return sb.ToString();
      }

      /// <summary>
      /// Renders one fit step's body. advanced adds confidence intervals, extra statistics, the
      /// MCMC seed and correlations. graphs controls whether chart images are embedded, while
      /// captions are written regardless. individualGraphOptions controls per-compartment charts.
      /// The output has no document header of its own and is meant to be passed to WrapReport.
      /// </summary>
      public string GenerateRtf(bool advanced, bool graphs, IndividualChartOptions individualGraphOptions,
         ICollection<FitMetCurve>? metaboliteExtraCurves = null)
      {
         // Only a null argument becomes the DT1000 FFM data curve; an explicitly empty collection
         // stays empty and requests no extra curves.
         metaboliteExtraCurves ??= [FitMetCurve.DT1000_FFM_DATA];

         // Yes always enables per-compartment charts, FinalOnly enables them only for a final
         // step, and any other option disables them.
         bool individualGraphs = individualGraphOptions == IndividualChartOptions.Yes ||
                                 (results.Final && individualGraphOptions == IndividualChartOptions.FinalOnly);

         StringBuilder sb = new StringBuilder();
         GenerateRtfHeaderInformation(sb);
         GenerateRtfSystemParameters(sb);
         GenerateRtfCharts(sb, graphs, individualGraphs, metaboliteExtraCurves);

         // The initial-values table and the normalisation note are left out when the step recorded
         // no initial values.
         if (results.Initials.Any())
         {
            sb.AppendLine("{" + StringFormatter.StyleText(4) + "Initial Values for this Step:\\par}");
            sb.Append(TableGenerator.MakeInitialsTable(results.Initials, ReportLocale, labelAutomaticParameters: false));
            if (results.FlowFractionsNormalized)
            {
               sb.AppendLine(@"{{\b Note: Initial Flow Fractions for this step summed to more than 1.} They have been normalised to permissible values prior to optimisation, or as close to this as any fixed values allow.\par}");
            }
         }

         // Without fitted means, the whole estimated-values section is left out, including penalty
         // warnings and Fsed.
         if (results.FittedMeans.Any())
         {
            GenerateRtfEstimatedValues(sb, advanced);
         }

         // Without compartment results, all statistics and the observed-versus-predicted tables
         // are left out.
         if (results.DataResults.Any())
         {
            GenerateRtfDataResults(sb, advanced);
         }

         return sb.ToString();
      }

      /// <summary>
      /// Summarises the optimiser settings shown in brackets after the optimiser name. Numbers go
      /// through plain string concatenation, so they use the current culture, not ReportLocale.
      /// Example: IRLS with 10 IRLS iterations, IRLS tolerance 0.001, 50 iterations and tolerance
      /// 1E-05 gives "IRLS Its. 10, IRLS Tol. 0.001, Max. Its. 50, Tol. 1E-05". Any other optimiser
      /// type throws ArgumentException.
      /// </summary>
      private static string OptimiserText(FitOptions options)
      {
         return options.OptimiserType switch
         {
            OptimiserType.OLS => "Max. Its. " + options.FitStepIterations + ", Tol. " + options.ConvergenceTolerance,
            OptimiserType.IRLS => "IRLS Its. " + options.IrlsMaxIterations +
                                  ", IRLS Tol. " + options.IrlsTolerance +
                                  ", Max. Its. " + options.FitStepIterations +
                                  ", Tol. " + options.ConvergenceTolerance,
            OptimiserType.MCMC => "Max. Iterations " + options.McmcIterations,
            _ => throw new ArgumentException("Invalid optimiser type " + options.OptimiserType)
         };
      }

      // Gets the RTF required to set the page size
      private static string GetPageSizeRtf()
      {
         // There are 567 twips in 1cm
         static int ToTwips(float x) => (int)Math.Ceiling(567 * x);

         // A US Letter preference emits no page-size or margin control words. Otherwise an A4 page
         // of 21 by 29.7 cm is written in twips, rounded up: 567 * 21 = 11907 and 567 * 29.7
         // rounds up to 16840.
         if (CAKEConfigurationManager.ApplicationConfiguration.PreferredPaperSize == PreferredPaperSize.USLetter)
         {
            return string.Empty;
         }

         // The rectangle only carries four margins in cm: X is the left margin, Y the top, Width
         // the right and Height the bottom. So 3.17 cm becomes 1798 twips and 1.95 cm becomes
         // 1106.
         RectangleF pageMargins = new RectangleF(3.17f, 2.54f, 1.95f, 4.95f);
         // Invariant culture keeps the control words independent of the user's regional settings.
         return string.Format(
            CultureInfo.InvariantCulture,
            @"\paperw{0}\paperh{1}\margl{2}\margr{3}\margt{4}\margb{5} ",
            ToTwips(21.0f),
            ToTwips(29.7f),
            ToTwips(pageMargins.Left),
            ToTwips(pageMargins.Width),
            ToTwips(pageMargins.Top),
            ToTwips(pageMargins.Height));
      }

      /// <summary>
      /// Produces the cells of one estimated-value row: the name left-aligned, then value, sigma
      /// and probability right-aligned, plus four confidence-interval cells when requested; each
      /// cell ends with \cell. Implicit rows are wrapped in a group using colour 1, the grey entry
      /// of RtfHeader's colour table, and their missing statistics are labelled as missing because
      /// of the implicit model.
      /// </summary>
      private static string EstimatedValueFormatter(EstimatedValue estimatedValue, bool withConfidenceIntervals, CultureInfo locale)
      {
         #region HelperFunctions
         // The comparison is strict, and a NaN end never counts. For example, -0.1 to 0.3 spans
         // zero, but 0 to 0.3 does not.
         static bool IntervalContainsZero(double lower, double upper) =>
            !double.IsNaN(lower) && !double.IsNaN(upper) && lower < 0 && upper > 0;

         // Colour 2 is the red entry of the colour table; \cf0 switches back to entry 0, black,
         // after the value.
         static string ColorIfSpansZero(string rtfValue, bool spansZero) =>
            spansZero ? @"{\cf2 " + rtfValue + @"\cf0}" : rtfValue;
         #endregion

         StringBuilder stringBuilder = new StringBuilder();
         stringBuilder.Append(@"\ql ");
         if (estimatedValue.IsImplicit)
         {
            stringBuilder.Append(@"{\cf1 ");
         }

         stringBuilder.Append(StringFormatter.EscapeRtf(estimatedValue.Name));
         stringBuilder.Append(@"\cell\qr ");
         stringBuilder.Append(StringFormatter.NumRtf(estimatedValue.Value, 10, 3, locale, MissingValueType.NotDetermined, 4));
         stringBuilder.Append(@"\cell\qr ");
         stringBuilder.Append(StringFormatter.NumRtf(estimatedValue.Sigma, 10, 3, locale,
            estimatedValue.IsImplicit ? MissingValueType.MissingDueToImplicitModel : MissingValueType.NotConverged, 4));
         stringBuilder.Append(@"\cell\qr ");
         // A t-test value exactly equal to 2E-16 prints as the word negligible. Otherwise the
         // missing-value label is the implicit one for implicit rows, not-converged for names
         // containing a lowercase k, and not-determined for all other rows.
         stringBuilder.Append(estimatedValue.TTest == 2E-16
            ? "negligible"
            : StringFormatter.NumRtf(estimatedValue.TTest, 10, 3, locale,
               estimatedValue.IsImplicit ? MissingValueType.MissingDueToImplicitModel
               : estimatedValue.Name.Contains('k') ? MissingValueType.NotConverged
               : MissingValueType.NotDetermined, 4));
         if (withConfidenceIntervals)
         {
            stringBuilder.Append(@"\cell\qr ");
            // Each interval is tested on its own, so the 90% pair can turn red while the 95% pair
            // does not; both cells of a pair share one colour.
            bool contains90 = IntervalContainsZero(estimatedValue.Lower90CI, estimatedValue.Upper90CI);
            bool contains95 = IntervalContainsZero(estimatedValue.Lower95CI, estimatedValue.Upper95CI);
            stringBuilder.Append(ColorIfSpansZero(StringFormatter.NumRtf(estimatedValue.Lower90CI, 10, 3, locale,
               estimatedValue.IsImplicit ? MissingValueType.MissingDueToImplicitModel : MissingValueType.NotConverged, 4), contains90));
            stringBuilder.Append(@"\cell\qr ");
            stringBuilder.Append(ColorIfSpansZero(StringFormatter.NumRtf(estimatedValue.Upper90CI, 10, 3, locale,
               estimatedValue.IsImplicit ? MissingValueType.MissingDueToImplicitModel : MissingValueType.NotConverged, 4), contains90));
            stringBuilder.Append(@"\cell\qr ");
            stringBuilder.Append(ColorIfSpansZero(StringFormatter.NumRtf(estimatedValue.Lower95CI, 10, 3, locale,
               estimatedValue.IsImplicit ? MissingValueType.MissingDueToImplicitModel : MissingValueType.NotConverged, 4), contains95));
            stringBuilder.Append(@"\cell\qr ");
            stringBuilder.Append(ColorIfSpansZero(StringFormatter.NumRtf(estimatedValue.Upper95CI, 10, 3, locale,
               estimatedValue.IsImplicit ? MissingValueType.MissingDueToImplicitModel : MissingValueType.NotConverged, 4), contains95));
         }

         stringBuilder.Append(@"\cell");
         // Closes the grey group opened above, so later rows are not coloured.
         if (estimatedValue.IsImplicit)
         {
            stringBuilder.Append('}');
         }

         return stringBuilder.ToString();
      }

      /// <summary>
      /// Writes the step heading, any solver comments and a reference table that pairs each
      /// compartment's internal name with its export name.
      /// </summary>
      private void GenerateRtfHeaderInformation(StringBuilder reportStringBuilder)
      {
         #region Fit step name
         reportStringBuilder.AppendLine(StringFormatter.WrapAsHeading("Fit step: " + StringFormatter.EscapeRtf(results.Name), 2));
         #endregion

         #region Fit step Comments
         List<string> comments = [];
         // The FOMC-precursor comments apply only to IORE steps, and each appears only when its
         // nullable flag was recorded.
         if (results.RootModelType == ModelType.IORE)
         {
            if (results.UsedFomcFittedMeansForIoreInitials.HasValue)
            {
               comments.Add("Used fitted means from an FOMC model fit as initials in the IORE fit: " +
                            StringFormatter.EscapeRtf(results.UsedFomcFittedMeansForIoreInitials.Value ? "Yes" : "No"));
            }

            if (results.UsedExtraSolverWhenFittingPrecursorModel.HasValue)
            {
               comments.Add("Used Extra Solver for FOMC model fit: " +
                            StringFormatter.EscapeRtf(results.UsedExtraSolverWhenFittingPrecursorModel.Value ? "Yes" : "No"));
            }
         }
         
         // The extra-solver line is added for any model type, and the model type is named when
         // known, e.g. " for IORE model fit".
         if (results.UsedExtraSolver != null)
         {
            string modelTypeForMessage = results.RootModelType != null
               ? $" for {results.RootModelType.Value} model fit"
               : string.Empty;

            comments.Add("Used Extra Solver" + modelTypeForMessage + ": " +
                         StringFormatter.EscapeRtf(results.UsedExtraSolver.Value ? "Yes" : "No") + "\\par");
         }

         // Joining with \line puts each comment on its own line, and only the extra-solver comment
         // ends with \par. With no comments, an empty line is appended.
         reportStringBuilder.AppendLine(string.Join("\r\n\\line ", comments));
         #endregion

         #region Compartment naming table
         // Sort the compartments alphabetically, with Parent first, and then tabulate
         // the compartments with the original name (as used in PIs and formulae) alongside
         var distinctCompartments = results.DataResults.Values.Select(o => Tuple.Create(o.Name, o.ExportName))
            .Distinct().OrderBy(x => x.Item1, CompartmentNameComparer);
         // Distinct compares tuple values, so a compartment appears once for each distinct pair of
         // name and export name; without data results the table is skipped.
         if (distinctCompartments.Any())
         {
            reportStringBuilder.AppendLine("{" + StringFormatter.StyleText(4) + "Reference Table:\\par}");
            // MakeTable receives the column widths 1843 and 4800, keeps the rows together and
            // scales the table by 0.8.
            reportStringBuilder.Append(TableGenerator.MakeTable(distinctCompartments.ToList(), ["Compartment", "Name"],
               kvp => @"\ql " + StringFormatter.EscapeRtf(kvp.Item1) + @"\cell\qr " + StringFormatter.EscapeRtf(kvp.Item2) + @"\cell",
               [1843, 4800], keepTogether: true, scale: 0.8
            ));
         }
         #endregion
      }

      /// <summary>
      /// Writes the graphical summary: main and residual charts over all compartments, then
      /// optionally a main-plus-residual pair per compartment, or an error notice when nothing was
      /// observed.
      /// </summary>
      private void GenerateRtfCharts(StringBuilder reportStringBuilder, bool graphs, bool individualGraphs, ICollection<FitMetCurve> metaboliteExtraCurves)
      {
         List<string> compartmentNames = results.DataResults.Select(kvp => kvp.Key).ToList();
         // Uses Compartment.NameSortComparer, a different comparer from the one that orders the
         // tables.
         compartmentNames.Sort(Compartment.NameSortComparer);

         reportStringBuilder.AppendLine("{" + StringFormatter.StyleText(4) + "Graphical Summary:\\par}");

         if (HasGraphableData())
         {
            reportStringBuilder.AppendLine("{" + StringFormatter.StyleText("Table Caption") + "Observations and Fitted Model:\\par}");
            // The caption is always written; the chart image is added only when graphs is true.
            if (graphs)
            {
               FitChart mainChart = chartGenerator.GetMainChart().mainChart;
               reportStringBuilder.AppendLine(ChartGenerator.GetChartRtf(mainChart) + "\\par");
            }

            reportStringBuilder.AppendLine("{" + StringFormatter.StyleText("Table Caption") + "Residuals:\\par}");
            if (graphs)
            {
               FitChart residualChart = chartGenerator.GetResidualChart();
               reportStringBuilder.AppendLine(ChartGenerator.GetChartRtf(residualChart) + "\\par");
            }

            // Per-compartment charts need graphs, the individual option and at least two
            // compartments.
            if (graphs & individualGraphs && results.DataResults.Count > 1)
            {
               // Individual graphs
               List<string> compartmentsWithoutExtraCurves = [];
               foreach (string compartmentName in compartmentNames)
               {
                  reportStringBuilder.AppendLine("{" + StringFormatter.StyleText("Table Caption") + "Compartment " +
                                                 StringFormatter.EscapeRtf(compartmentName) + ":\\par}");

                  // The DFOP note appears only when a DT1000 extra curve was requested and the
                  // compartment is listed as a DFOP-fitted primary metabolite.
                  if (metaboliteExtraCurves.Contains(FitMetCurve.DT1000_FFM1) ||
                      metaboliteExtraCurves.Contains(FitMetCurve.DT1000_FFM_DATA))
                  {
                     if (results.DfopPrimaryMetaboliteNames.Contains(compartmentName))
                     {
                        reportStringBuilder.AppendLine("This compartment was fitted with DFOP. DT50 = 1000 has been applied to the k2 parameter.\\par");
                     }
                  }

                  (FitChart chart, List<string> compsWithInaccessibleDissRates) = chartGenerator.GetMainChart(compartmentName, metaboliteExtraCurves);
                  // Names returned by GetMainChart are collected across all compartments for one
                  // combined warning. The main and residual images that follow are appended with
                  // no break between them and share the closing \par.
                  compartmentsWithoutExtraCurves.AddRange(compsWithInaccessibleDissRates);
                  reportStringBuilder.Append(ChartGenerator.GetChartRtf(chart));
                  reportStringBuilder.Append(ChartGenerator.GetChartRtf(chartGenerator.GetResidualChart(compartmentName, metaboliteExtraCurves)));
                  reportStringBuilder.AppendLine("\\par");
               }

               // The flag lives on results and is set before the dialog opens, so rendering the
               // same results again shows the warning only once.
               if (compartmentsWithoutExtraCurves.Any() && !results.InapplicableCompartmentsWarningAlreadyShown)
               {
                  results.InapplicableCompartmentsWarningAlreadyShown = true;
                  TaskDialogPage page = new TaskDialogPage
                  {
                     Text = $"The DT50 is > 1000 (compartments {string.Join(", ", compartmentsWithoutExtraCurves)}). Extra metabolite curves may simulate lower residues.",
                     Caption = "DT50 > 1000",
                     Icon = TaskDialogIcon.Warning,
                     Buttons = { TaskDialogButton.OK },
                     SizeToContent = true,
                  };

                  // ShowDialog is modal, so report generation waits until the user closes the
                  // dialog.
                  TaskDialog.ShowDialog(page, TaskDialogStartupLocation.CenterOwner);
               }
            }
         }
         else
         {
            // \fs16 sets 8-point text for the escaped error message, and the group braces keep
            // that size change inside this paragraph.
            reportStringBuilder.AppendLine(@"{There was no graphable data for this fit step, because the fit failed to complete successfully.\line\fs16" +
                                           StringFormatter.EscapeRtf(results.ErrorMessage) + @"\par}");
         }
      }

      /// <summary>
      /// Writes the estimated-values table and the notes that depend on it: advice on covariance
      /// failure, flow-fraction penalty warnings, the DFOP transformation note and, for
      /// water/sediment models, Fsed.
      /// </summary>
      private void GenerateRtfEstimatedValues(StringBuilder rtfStringBuilder, bool advanced)
      {
         rtfStringBuilder.AppendLine("{" + StringFormatter.StyleText(4) + "Estimated Values:\\par}");
         // Each fitted mean becomes a row. Any statistic that has no entry under the same key
         // becomes NaN, which is passed to NumRtf together with a missing-value type.
         List<EstimatedValue> fittedParameters = results.FittedMeans.Select(kvp =>
            new EstimatedValue
            {
               Name = kvp.Key,
               Value = kvp.Value,
               Sigma = results.FittedErrors.TryGetValue(kvp.Key, out double error) ? error : double.NaN,
               TTest = results.FittedTTests.ContainsKey(kvp.Key) ? results.FittedTTests[kvp.Key] : double.NaN,
               Lower90CI = results.FittedLower90CI.ContainsKey(kvp.Key) ? results.FittedLower90CI[kvp.Key] : double.NaN,
               Upper90CI = results.FittedUpper90CI.ContainsKey(kvp.Key) ? results.FittedUpper90CI[kvp.Key] : double.NaN,
               Lower95CI = results.FittedLower95CI.ContainsKey(kvp.Key) ? results.FittedLower95CI[kvp.Key] : double.NaN,
               Upper95CI = results.FittedUpper95CI.ContainsKey(kvp.Key) ? results.FittedUpper95CI[kvp.Key] : double.NaN
            }).ToList();

         // Must run before the reordering, so the derived flow fractions also follow the
         // initial-values order.
         AddImplicitFittedFlowFractions(fittedParameters);

         // Sort the fitted values to correspond to the initial values.
         List<EstimatedValue> sortedFitted = results.Initials.Join(fittedParameters, initialValue => initialValue.Key, fittedValue => fittedValue.Name, (initialValue, fittedValue) => fittedValue).ToList();
         // Join yields the rows in Initials order, and rows with no initial entry are then
         // appended in their original order. Example: Initials k_Parent, M0 and rows M0, k_Parent,
         // X give k_Parent, M0, X.
         sortedFitted.AddRange(fittedParameters.Where(x => sortedFitted.All(y => y.Name != x.Name)).ToList());
         fittedParameters = sortedFitted;

         // In WS_SFO_Mod the water alpha is not fitted. It is derived as alpha_Parent_S times Beta
         // and added last as an implicit row; for example, 0.2 * 0.5 gives 0.1.
         if (initialModelState.Model.Type == ModelType.WS_SFO_Mod && results.FittedMeans.TryGetValue("alpha_Parent_S", out double alpha))
         {
            fittedParameters.Add(new EstimatedValue { Name = "alpha_Parent_W", Value = alpha * results.SystemParameters.Beta, IsImplicit = true });
         }

         // Gives 1600, 2700 and so on up to 9300 in steps of 1100, passed as columnWidths to both
         // layouts; the four-column layout also receives all eight values.
         int[] bodyTextColourMap = Enumerable.Range(1, 8).Select(x => x * 1100 + 500).ToArray();

         // Confidence-interval columns need advanced mode and at least one 95% lower bound.
         if (advanced && results.FittedLower95CI.Count > 0)
         {
            // {\f3s} uses font 3, the Symbol font declared in RtfHeader, in which s renders as the
            // Greek sigma.
            string[] headers = ["Parameter", StringFormatter.EscapeRtf("Value"), @"{\f3s}", @"Prob. > t", "Lower (90%) CI", "Upper (90%) CI", "Lower (95%) CI", "Upper (95%) CI"];
            rtfStringBuilder.Append(TableGenerator.MakeTable(fittedParameters, headers,
               ev => EstimatedValueFormatter(ev, withConfidenceIntervals: true, ReportLocale),
               columnWidths: bodyTextColourMap, keepTogether: true, scale: 0.8));
         }
         else
         {
            rtfStringBuilder.Append(TableGenerator.MakeTable(fittedParameters, ["Parameter", StringFormatter.EscapeRtf("Value"), @"{\f3s}", @"Prob. > t"],
               ev => EstimatedValueFormatter(ev, withConfidenceIntervals: false, ReportLocale),
               columnWidths: bodyTextColourMap, keepTogether: true, scale: 0.8));
         }

         // The advice is chosen in priority order: a degenerate higher-order model first, then a
         // suggestion to enable the extra solver if its use is unknown or it was not used, and
         // otherwise a generic data or setup message.
         if (results.FittedMeansIsInvalid)
         {
            (bool isDegenerateHigherOrderModel, string degenerateHigherOrderDiagnosticMessage) = results.ContainsDegenerateHigherOrderModel();
            string remediationMessage;

            if (isDegenerateHigherOrderModel)
            {
               remediationMessage = "This may be because the higher-order model fitted is close to an SFO fit: " + degenerateHigherOrderDiagnosticMessage + ".";
            }
            else if (results.UsedExtraSolver == null || !results.UsedExtraSolver.Value)
            {
               remediationMessage = "Try running the fit with the extra solver enabled.";
            }
            else
            {
               remediationMessage = "This usually means that there was insufficient data provided or the model setup was inappropriate.";
            }

            rtfStringBuilder.AppendLine(@"{Note: Statistics may be missing because the covariance matrix could not be fully calculated.\line " +
                                        remediationMessage + @"\par}");
         }

         if (results.Penalties.Count > 0)
         {
            foreach (KeyValuePair<string, double> kvp in results.Penalties)
            {
               // Only penalties keyed FF_ followed by a compartment name produce warnings; for
               // example, FF_M1 gives compartment M1.
               if (kvp.Key.StartsWith("FF_", StringComparison.InvariantCulture))
               {
                  string cName = kvp.Key[3..];
                  // The sink suggestion is added only when no implicit flow-fraction key begins
                  // with f_ followed by the compartment name.
                  string suggestionRemark = !initialModelState.ImplicitFlowFractionsMap.Keys.Any(x => x.StartsWith("f_" + cName, StringComparison.InvariantCulture))
                     ? " Consider rerunning the fit with the sink disabled for " + cName + "."
                     : string.Empty;
                  // The penalty value is divided by 10 and shown with two decimals before the
                  // percent sign, so 25 prints as 2.50%.
                  rtfStringBuilder.AppendLine(@"{{\b WARNING: Flow fractions for " + StringFormatter.EscapeRtf(cName) + @" sum to more than 1} (by " +
                                              StringFormatter.NumRtf(kvp.Value / 10, "F2", ReportLocale, MissingValueType.NotDetermined) + "%)." + suggestionRemark + @"\par}");
               }
            }
         }

         if (results.DfopParametersHaveBeenTransformed)
         {
            rtfStringBuilder.AppendLine(@"{Note: Some DFOP parameters have been transformed to enforce convention of k1 as fast rate.\line \par}");
         }

         // Fsed is the water-to-sediment alpha divided by the sum of both alphas. Example:
         // sediment-to-water 0.2 and water-to-sediment 0.1 give 0.1 / 0.3 = 0.3333.
         if (ModelTypeHelper.IsWaterSedimentStudyModel(initialModelState.Model.Type))
         {
            double alpha_Parent_S_to_Parent_W;
            double alpha_Parent_W_to_Parent_S;

            switch (initialModelState.Model.Type)
            {
               case ModelType.WS_SFO_Reg:
                  alpha_Parent_S_to_Parent_W = results.GetParameterValue("alpha_Parent_S_to_Parent_W");
                  alpha_Parent_W_to_Parent_S = results.GetParameterValue("alpha_Parent_W_to_Parent_S");
                  break;
               case ModelType.WS_SFO_Mod:
                  // ReSharper disable once StringLiteralTypo
                  alpha_Parent_S_to_Parent_W = results.GetParameterValue("alpha_Parent_S");
                  // WS_SFO_Mod fits a single alpha, and the reverse rate is the same product with
                  // Beta used for the implicit row above.
                  alpha_Parent_W_to_Parent_S = alpha_Parent_S_to_Parent_W * results.SystemParameters.Beta;
                  break;
               // Any other water/sediment model type throws InvalidOperationException.
               default: throw new InvalidOperationException(
                  $"Unexpected model type for water/sediment alpha calculation: {initialModelState.Model.Type}.");
            }

            // NaN on either side, or a zero sum, skips the Fsed line instead of printing NaN or
            // infinity.
            if (!double.IsNaN(alpha_Parent_S_to_Parent_W) &&
                !double.IsNaN(alpha_Parent_W_to_Parent_S) &&
                alpha_Parent_S_to_Parent_W + alpha_Parent_W_to_Parent_S != 0)
            {
               double fsed = alpha_Parent_W_to_Parent_S / (alpha_Parent_S_to_Parent_W + alpha_Parent_W_to_Parent_S);
               rtfStringBuilder.AppendLine(@"{\b Fsed: \b0 " + StringFormatter.NumRtf(fsed, ReportLocale, 4, MissingValueType.NotDetermined) + @"\par}");
            }
         }
      }

      /// <summary>
      /// Appends a derived row for each initial parameter that is implicit, not fixed, not fitted
      /// and listed in ImplicitFlowFractionsMap.
      /// </summary>
      private void AddImplicitFittedFlowFractions(List<EstimatedValue> fittedParameters)
      {
         // Find all flow fractions that were not fitted (i.e. are not present within the FittedMeans), have not been set to be fixed, and are not the single-outflow type.
         IEnumerable<string> parametersToAppend = results.Initials.Where(x =>
            x.Value.IsImplicit && !x.Value.IsFixed
                               && results.FittedMeans.All(y => y.Key != x.Key))
            .Select(x => x.Key);

         IDictionary<string, IEnumerable<string>> implicitFlowFractionsMap = initialModelState.ImplicitFlowFractionsMap;
         // parametersToAppend is enumerated from results.Initials, not from fittedParameters, so
         // adding rows inside the loop is allowed. Each added row is visible to later
         // calculations, so one derived fraction can use a fraction derived earlier.
         foreach (string implicitFlowFraction in parametersToAppend.Where(x => implicitFlowFractionsMap.ContainsKey(x)))
         {
            fittedParameters.Add(new EstimatedValue
            {
               Name = implicitFlowFraction,
               Value = CalculateImplicitFlowFractionValue(implicitFlowFraction, implicitFlowFractionsMap, fittedParameters),
               IsImplicit = true
            });
         }
      }

      /// <summary>
      /// Computes 1 minus the sum of the sibling flow fractions listed for it, with no clamping, so
      /// the result can be negative. Example: a fitted sibling of 0.3 and a fixed sibling with
      /// initial value 0.2 give 1 - 0.3 - 0.2 = 0.5.
      /// </summary>
      private double CalculateImplicitFlowFractionValue(string implicitFlowFraction, IDictionary<string, IEnumerable<string>> implicitFlowFractionsMap,
         ICollection<EstimatedValue> fittedParameters)
      {
         double implicitFlowFractionValue = 1;
         foreach (string flowFraction in implicitFlowFractionsMap[implicitFlowFraction])
         {
            // SingleOrDefault throws if two rows share this name.
            EstimatedValue otherFlowFraction = fittedParameters.SingleOrDefault(x => x.Name == flowFraction);
            if (otherFlowFraction != null)
            {
               implicitFlowFractionValue -= otherFlowFraction.Value;
            }
            else
            {
               // Since the other flow fractions is non-implicit, then it must be fixed, if not fitted.
               KeyValuePair<string, ModelParam> fixedFlowFraction = results.Initials.Single(x => x.Key == flowFraction && x.Value.IsFixed);
               // The Single call above throws InvalidOperationException unless exactly one fixed
               // initial parameter has this name.
               implicitFlowFractionValue -= fixedFlowFraction.Value.InitialValue;
            }
         }

         return implicitFlowFractionValue;
      }

      /// <summary>
      /// Fixed order: sum of squares, chi-squared and decay times; then, in advanced mode,
      /// r-squared and efficiency, the MCMC seed and correlations; finally the
      /// observed-versus-predicted tables.
      /// </summary>
      private void GenerateRtfDataResults(StringBuilder rtfStringBuilder, bool advanced)
      {
         GenerateRtfSumOfSquaredResiduals(rtfStringBuilder);

         GenerateRtfChiSquared(rtfStringBuilder);

         GenerateRtfDecayTimes(rtfStringBuilder);

         if (advanced)
         {
            GenerateRtfRSquaredAndEfficiency(rtfStringBuilder);

            // The seed line needs the MCMC optimiser and a seed above zero.
            if (options != null && options.OptimiserType == OptimiserType.MCMC && results != null && results.MCMCSeed > 0)
            {
               rtfStringBuilder.Append(@"{MCMC Random Seed: " + results.MCMCSeed + @"\par}");
            }

            // This guard ensures the correlation code never takes Max over an empty collection,
            // which would throw.
            if (results.ParamCorrelations.Any())
            {
               GenerateRtfParameterCorrelations(rtfStringBuilder);
            }
         }

         GenerateRtfObservedAgainstPredicted(rtfStringBuilder);
      }

      /// <summary>
      /// Writes one table per compartment, with time, observed value, predicted value and residual
      /// for each point.
      /// </summary>
      private void GenerateRtfObservedAgainstPredicted(StringBuilder rtfStringBuilder)
      {
         rtfStringBuilder.AppendLine("{" + StringFormatter.StyleText(4) + "Observed v. Predicted:\\b0\\par}");

         // Parent_Total sorts after every other compartment, and the rest follow
         // CompartmentNameComparer.
         foreach (KeyValuePair<string, CompartmentResults> kvp in results.DataResults
                     .OrderBy(x => x.Key.Equals("Parent_Total", StringComparison.InvariantCulture) ? 1 : 0)
                     .ThenBy(x => x.Key, CompartmentNameComparer))
         {
            // A compartment whose times, fitted values and residuals differ in count is skipped,
            // with no caption or message.
            if (kvp.Value.Times.Count == kvp.Value.Fitted.Count && kvp.Value.Times.Count == kvp.Value.Residuals.Count)
            {
               if (!kvp.Value.Fitted.Any())
               {
                  // The caption opens two groups, and the no-data line closes both with its
                  // trailing }}.
                  rtfStringBuilder.AppendLine("{{" + StringFormatter.StyleText("Table Caption") + "Compartment " + StringFormatter.EscapeRtf(kvp.Key) + @"\b0\par}");
                  rtfStringBuilder.AppendLine(@"{No data available for Compartment " + StringFormatter.EscapeRtf(kvp.Key) + @"\b0\par}}");
               }
               else
               {
                  rtfStringBuilder.AppendLine("{{" + StringFormatter.StyleText("Table Caption") + "Compartment " + StringFormatter.EscapeRtf(kvp.Key) + "\\b0\\par}");
                  // Row keys are just the indices 0 to n-1 into the parallel lists.
                  int[] keys = Enumerable.Range(0, kvp.Value.Times.Count).ToArray();
                  string[] headers = ["Time (" + StringFormatter.EscapeRtf(model.StudyOptions.TimeUnits) + ")",
                     "Value (" + StringFormatter.EscapeRtf(model.StudyOptions.MeasurementUnits) + ")", "Predicted Value", "Residual"];
                  rtfStringBuilder.Append(TableGenerator.MakeTable(
                     keys,
                     headers,
                     i => @"\qr " + StringFormatter.NumRtf(kvp.Value.Times[i], ReportLocale, 4, MissingValueType.NotDetermined) +
                          @"\cell\qr " + StringFormatter.NumRtf(kvp.Value.Observed[i], ReportLocale, 4, MissingValueType.NotDetermined) +
                          @"\cell\qr " + StringFormatter.NumRtf(kvp.Value.Fitted[i], ReportLocale, 4, MissingValueType.NotDetermined) +
                          @"\cell\qr " + StringFormatter.NumRtf(kvp.Value.Residuals[i], ReportLocale, 4, MissingValueType.NotDetermined) +
                          @"\cell",
                     columnWidths: null, keepTogether: false, scale: 0.8));
                  // Closes the outer group that was opened with the caption.
                  rtfStringBuilder.Append('}');
               }
            }
         }
      }

      /// <summary>
      /// Prints the correlation matrix in slices of at most five columns, each slice as its own
      /// table with row names in the first column.
      /// </summary>
      private void GenerateRtfParameterCorrelations(StringBuilder rtfStringBuilder)
      {
         rtfStringBuilder.AppendLine("{" + StringFormatter.StyleText(4) + "Parameter Correlation:\\b0\\par}");
         // Six widths, from 1600 to 9600 in steps of 1600: one for the name column and five for
         // the slice.
         int[] bodyTextColourMap = Enumerable.Range(1, 6).Select(x => x * 1600).ToArray();

         // The loop bound is the longest row. For example, 12 columns give slices at 0, 5 and 10,
         // and each slice after the first is preceded by a (Continues...) line.
         for (int i = 0; i < results.ParamCorrelations.Values.Max(y => y.Count); i += 5)
         {
            if (i > 0)
            {
               rtfStringBuilder.AppendLine("{" + StringFormatter.StyleText(7) + @"(Continues...)\b0\par}");
            }

            // Slices are positional, taken from each row's own enumeration order, and the headers
            // are the distinct column keys gathered across the slice.
            Dictionary<string, Dictionary<string, double>> window = results.ParamCorrelations
               .ToDictionary(x => x.Key, x => x.Value.Skip(i).Take(5).ToDictionary(y => y.Key, y => y.Value));
            List<string> paramNames = new List<string>(window.Values.SelectMany(x => x.Keys).Distinct());
            string[] headers = new string[paramNames.Count + 1];
            // Header 0 is blank for the row-name column, so parameter names start at index 1.
            paramNames.CopyTo(headers, arrayIndex: 1);
            headers[0] = string.Empty;

            rtfStringBuilder.Append(TableGenerator.MakeTable(window, headers,
               row =>
               {
                  StringBuilder rowStringBuilder = new StringBuilder();
                  rowStringBuilder.Append(@"\b\ql " + StringFormatter.EscapeRtf(row.Key) + @"\b0\cell\qr ");
                  foreach (string p in paramNames)
                  {
                     // A row that lacks a column in this slice gets NaN, formatted as not
                     // determined.
                     rowStringBuilder.Append(StringFormatter.NumRtf(row.Value.TryGetValue(p, out double value) ? value : double.NaN, ReportLocale, 4, MissingValueType.NotDetermined) + @"\cell ");
                  }

                  return rowStringBuilder.ToString();
               },
               bodyTextColourMap, keepTogether: true, scale: 0.8));
         }

         // The matrix counts as incomplete when any coefficient is NaN or any row's length differs
         // from the row count; for example, four rows where one has only three entries.
         bool correlationsMissing = results.ParamCorrelations.SelectMany(x => x.Value).Any(x => double.IsNaN(x.Value))
                                  || results.ParamCorrelations.Any(x => x.Value.Count != results.ParamCorrelations.Count);
         if (correlationsMissing)
         {
            (bool isDegenerateHigherOrderModel, string degenerateHigherOrderDiagnosticMessage) = results.ContainsDegenerateHigherOrderModel();
            string remediationMessage;

            // Uses the same priority order as the estimated-values note.
            if (isDegenerateHigherOrderModel)
            {
               remediationMessage = "This may be because the higher-order model fitted is close to an SFO fit: " + degenerateHigherOrderDiagnosticMessage + ".";
            }
            else if (results.UsedExtraSolver == null || !results.UsedExtraSolver.Value)
            {
               remediationMessage = "Try running the fit with the extra solver enabled.";
            }
            else
            {
               remediationMessage = "This usually means that there was insufficient data provided or the model setup was inappropriate.";
            }

            rtfStringBuilder.AppendLine(@"{Note: Correlation values are missing because the covariance matrix could not be fully calculated.\line " +
                                        remediationMessage + @"\par}");
         }
      }

      /// <summary>
      /// Tabulates r-squared and model efficiency, first for all data and then for each
      /// compartment.
      /// </summary>
      private void GenerateRtfRSquaredAndEfficiency(StringBuilder rtfStringBuilder)
      {
         rtfStringBuilder.AppendLine("{" + StringFormatter.StyleText(4) + "Additional Statistics:\\b0\\par}");

         List<KeyValuePair<string, PointD>> additionalStats =
         [
            new("All data", new PointD(results.ObservedPredictedR2, results.ModelEfficiency))
         ];
         foreach (KeyValuePair<string, CompartmentResults> kvp in results.DataResults.OrderBy(x => x.Key, CompartmentNameComparer))
         {
            if (kvp.Value.IsGhostCompartment)
            {
               // Ghost compartments get a null point, printed as N/A in both columns.
               additionalStats.Add(new KeyValuePair<string, PointD>(kvp.Key, null));
            }
            else
            {
               additionalStats.Add(new KeyValuePair<string, PointD>(kvp.Key, new PointD(kvp.Value.ObservedPredictedR2, kvp.Value.ModelEfficiency)));
            }
         }

         // \'B2 is the superscript two of code page 1252, giving r².
         string[] headers = ["Parameter", @"r\'B2 (Obs v Pred)", "Efficiency"];
         // X holds r-squared and Y holds the efficiency.
         rtfStringBuilder.Append(TableGenerator.MakeTable(additionalStats, headers,
            kvp => @"\ql " + StringFormatter.EscapeRtf(kvp.Key) + @"\cell\qr " +
                   (kvp.Value != null ? StringFormatter.NumRtf(kvp.Value.X, ReportLocale, 4, MissingValueType.NotDetermined) : "N/A") +
                   @"\cell\qr " + (kvp.Value != null ? StringFormatter.NumRtf(kvp.Value.Y, ReportLocale, 4, MissingValueType.NotDetermined) : "N/A") + @"\cell",
            columnWidths: null, keepTogether: true, scale: 0.8));
      }

      /// <summary>
      /// Builds the decay-times table. Its column layout is chosen once for all compartments, and
      /// every row must supply its values in the same order.
      /// </summary>
      private void GenerateRtfDecayTimes(StringBuilder rtfStringBuilder)
      {
         List<string> headers = [];
         Dictionary<string, List<double?>> decayTimesTable = [];
         int decayTimeThreshold = model.StudyOptions.DecayTimeThresholdAsInt;

         // True when any compartment has a k1 or k2 DT50; this layout takes precedence over the
         // DegT/DisT one.
         bool containsMetabolites = results.DataResults.Any(x => !double.IsNaN(x.Value.Dt50K1) || !double.IsNaN(x.Value.Dt50K2));
         // The DegT/DisT headers are used only when there are no k1/k2 values. Rows append
         // distribution values only in that same case, so they agree with the header layout.
         bool containsDegAndDis = results.DataResults.Any(x => !double.IsNaN(x.Value.Dist50) || !double.IsNaN(x.Value.Dist90));

         headers.Add("Compartment");
         if (containsMetabolites)
         {
            headers.Add(StringFormatter.EscapeRtf("DT50 (overall " + model.StudyOptions.TimeUnits + ")"));
            headers.Add(StringFormatter.EscapeRtf("DT90 (overall " + model.StudyOptions.TimeUnits + ")"));
            headers.Add(StringFormatter.EscapeRtf("k1 DT50 (" + model.StudyOptions.TimeUnits + ")"));
            headers.Add(StringFormatter.EscapeRtf("k2 DT50 (" + model.StudyOptions.TimeUnits + ")"));
         }
         else if (containsDegAndDis)
         {
            headers.Add(StringFormatter.EscapeRtf("DegT50 (" + model.StudyOptions.TimeUnits + ")"));
            headers.Add(StringFormatter.EscapeRtf("DegT90 (" + model.StudyOptions.TimeUnits + ")"));
            headers.Add(StringFormatter.EscapeRtf("DisT50 (" + model.StudyOptions.TimeUnits + ")"));
            headers.Add(StringFormatter.EscapeRtf("DisT90 (" + model.StudyOptions.TimeUnits + ")"));
         }
         else
         {
            headers.Add(StringFormatter.EscapeRtf("DT50 (" + model.StudyOptions.TimeUnits + ")"));
            headers.Add(StringFormatter.EscapeRtf("DT90 (" + model.StudyOptions.TimeUnits + ")"));
         }

         // The IORE and FOMC columns are added only when the step has that representative
         // half-life.
         if (!double.IsNaN(results.IoreRepresentativeHalfLife))
         {
            headers.Add(StringFormatter.EscapeRtf("t_IORE (" + model.StudyOptions.TimeUnits + ")"));
         }

         if (!double.IsNaN(results.FomcRepresentativeHalfLife))
         {
            headers.Add(StringFormatter.EscapeRtf("DT90 / 3.32 (" + model.StudyOptions.TimeUnits + ")"));
         }

         bool showApparentDecayTimesWarning = false;

         foreach (string compartment in results.DataResults.Keys
                     .OrderBy(x => x.Equals("Parent_Total", StringComparison.InvariantCulture) ? 1 : 0)
                     .ThenBy(x => x, CompartmentNameComparer))
         {
            List<double?> values = [];
            CompartmentResults re = results.DataResults[compartment];

            // DT50 and DT90 are added unconverted, so a NaN reaches DecayNumRtf as a number, not
            // as null.
            values.Add(re.Dt50);
            values.Add(re.Dt90);
            if (containsMetabolites)
            {
               values.Add(double.IsNaN(re.Dt50K1) ? null : re.Dt50K1);
               values.Add(double.IsNaN(re.Dt50K2) ? null : re.Dt50K2);
            }
            else if (containsDegAndDis)
            {
               values.Add(double.IsNaN(re.Dist50) ? null : re.Dist50);
               values.Add(double.IsNaN(re.Dist90) ? null : re.Dist90);
            }

            // Add IORE time for Parent and empty SPACE for other compartments
            if (!double.IsNaN(results.IoreRepresentativeHalfLife))
            {
               // Only the row named exactly Parent gets the value, and other rows get null to keep
               // the columns aligned. Example: rows Parent, M1 and Parent_Total give a value, a
               // blank and a blank.
               double? representativeHalfLifeIore = null;
               if (compartment.Equals("Parent", StringComparison.InvariantCulture))
               {
                  representativeHalfLifeIore = results.IoreRepresentativeHalfLife;
               }

               values.Add(representativeHalfLifeIore);
            }

            // Add FOMC time for Parent and empty SPACE for other compartments
            if (!double.IsNaN(results.FomcRepresentativeHalfLife))
            {
               double? representativeHalfLifeFomc = null;
               if (compartment.Equals("Parent", StringComparison.InvariantCulture))
               {
                  representativeHalfLifeFomc = results.FomcRepresentativeHalfLife;
               }
               else
               {
                  // Any row other than Parent in the FOMC column turns on the note that explains
                  // the blank cells.
                  showApparentDecayTimesWarning = true;
               }

               values.Add(representativeHalfLifeFomc);
            }

            decayTimesTable.Add(compartment, values);
         }

         rtfStringBuilder.AppendLine("{" + StringFormatter.StyleText(4) + "Decay Times:\\par}");
         // Each value is prefixed with \cell\qr, so the name cell closes first; DecayNumRtf
         // receives the study's integer threshold.
         rtfStringBuilder.Append(TableGenerator.MakeTable(decayTimesTable, headers.ToArray(),
            kvp => @"\ql " + StringFormatter.EscapeRtf(kvp.Key) + kvp.Value.Aggregate(string.Empty, (s, v) => s + @"\cell\qr " + StringFormatter.DecayNumRtf(v, 3, ReportLocale, decayTimeThreshold)) + @"\cell",
            columnWidths: null, keepTogether: true, scale: 0.8));

         // Null and NaN compare false with <, so only real negative values trigger the note.
         bool anyMetabolitesWithNegativeKValue = decayTimesTable.Any(s => s.Value.Any(d => d < 0));
         if (anyMetabolitesWithNegativeKValue)
         {
            rtfStringBuilder.AppendLine(@"{\b Note: \b0 A negative DT value is an indication that there might be something wrong with the data.\par}");
         }

         if (showApparentDecayTimesWarning)
         {
            rtfStringBuilder.AppendLine(@"{Note: DT90/3.32 is FOCUS-reportable value for FOMC and is not shown for other models.\par}");
         }
      }

      /// <summary>
      /// Writes the fit cost line, which is skipped when the value is NaN. The label says penalised
      /// when any penalty exists, re-weighted for IRLS with more than one compartment, and plain
      /// otherwise.
      /// </summary>
      private void GenerateRtfSumOfSquaredResiduals(StringBuilder rtfStringBuilder)
      {
         if (!double.IsNaN(results.SumOfSquaredResiduals))
         {
            string name;
            if (results.Penalties.Any())
            {
               name = "Fit Cost (penalised)";
            }
            else if (options.OptimiserType == OptimiserType.IRLS && results.DataResults.Count > 1)
            {
               name = "Re-Weighted Sum of Squared Residuals";
            }
            else
            {
               name = "Sum of Squared Residuals";
            }

            rtfStringBuilder.AppendLine(@"{\b " + name + @": \b0 " + StringFormatter.NumRtf(results.SumOfSquaredResiduals, ReportLocale, 4, MissingValueType.NotDetermined) + @"\par}");
         }
      }

      /// <summary>
      /// Writes the chi-squared error table, with an All data row and one row per compartment, and
      /// adds a note when any degrees of freedom are zero or negative.
      /// </summary>
      private void GenerateRtfChiSquared(StringBuilder rtfStringBuilder)
      {
         // {\f3c} prints c in the Symbol font, which renders as the Greek chi, followed by the
         // code-page superscript two.
         rtfStringBuilder.AppendLine("{" + StringFormatter.StyleText(4) + @"{\f3c}\'B2\par}");
         List<KeyValuePair<string, Chi2>> chi2Values = [new("All data", results.Chi2)];
         foreach (KeyValuePair<string, CompartmentResults> kvp in results.DataResults.OrderBy(x => x.Key, CompartmentNameComparer))
         {
            // Ghost compartments get null and print N/A.
            chi2Values.Add(new KeyValuePair<string, Chi2>(kvp.Key, kvp.Value.IsGhostCompartment ? null : kvp.Value.Chi2));
         }

         string[] headers = ["Parameter", "Error %", "Degrees of Freedom"];
         // Each row's error uses that row's own missing-value type.
         rtfStringBuilder.Append(TableGenerator.MakeTable(chi2Values, headers,
            kvp => @"\ql " + StringFormatter.EscapeRtf(kvp.Key) + @"\cell\qr " +
                   (kvp.Value != null ? StringFormatter.NumRtf(kvp.Value.Error, ReportLocale, 3, kvp.Value.MissingValueType) : "N/A") +
                   @"\cell\qr " +
                   (kvp.Value != null ? StringFormatter.NumRtf(kvp.Value.DegreesOfFreedom, ReportLocale, 3, MissingValueType.NotDetermined) : "N/A") +
                   @"\cell",
            columnWidths: null, keepTogether: true, scale: 0.8));

         // If there were insufficient datapoints to calculate errors, explain this.
         if (results.Chi2.DegreesOfFreedom <= 0 || chi2Values.Where(kvp => kvp.Value != null).Any(kvp => kvp.Value.DegreesOfFreedom <= 0))
         {
            rtfStringBuilder.AppendLine(@"{\b Note: \b0 Where Degrees of Freedom is 0 or fewer, there are insufficient non-replicate data points to calculate the error.\par}");
         }
      }

      /// <summary>
      /// True when at least one compartment has an observation. An empty result set gives false,
      /// which sends GenerateRtfCharts to the failure message.
      /// </summary>
      private bool HasGraphableData()
      {
         return results.DataResults.Values.Any(res => res.Observed.Count > 0);
      }

      /// <summary>
      /// Adds the system parameters table only for the two water/sediment model types; a null root
      /// model type or null parameters add nothing.
      /// </summary>
      private void GenerateRtfSystemParameters(StringBuilder rtfStringBuilder)
      {
         if (results.RootModelType is not (ModelType.WS_SFO_Reg or ModelType.WS_SFO_Mod))
         {
            return;
         }

         SystemParameters sp = results?.SystemParameters;
         if (sp == null)
         {
            return;
         }

         rtfStringBuilder.AppendLine("{" + StringFormatter.StyleText(4) + "System Parameters:\\par}");

         // Only here does a null ReportLocale fall back to the current culture.
         CultureInfo locale = ReportLocale ?? CultureInfo.CurrentCulture;
         rtfStringBuilder.AppendLine(SystemParametersReport.MakeSystemParametersTable(sp, locale));
         rtfStringBuilder.AppendLine(@"\par");
      }
   }
}
