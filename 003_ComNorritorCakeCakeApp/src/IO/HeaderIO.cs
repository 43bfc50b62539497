/*
 * Reads and writes the study and fit option header as "Key: value" lines. Write emits one line per
 * setting from the model's StudyOptions and FitOptions, and ReadLine parses such lines one at a
 * time back into the same objects. The version line is handled separately: ParseCakeVersion
 * records it in the fileVersion field and sets the model's OriginalFileVersion. Complete must be
 * called after all lines are read, and it fails if no version line was seen. Each enum is written
 * either as an integer or as a name, and is read back in the same form.
 */
using System;
using System.Globalization;
using System.Text;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.IO
{
    /// <summary>
    /// Writes the model and view meta information to text.
    /// </summary>
    public class HeaderIO : IWriter, IReader
    {
        public const string ChunkName = "FileInfo";

        private readonly DataModel model;
        /// <summary>
        /// Stays null until a CAKE-Version line is parsed; Complete relies on this to detect a
        /// header that has no version.
        /// </summary>
        private string? fileVersion;

        /// <summary>
        /// Initializes an instance of the <see cref="HeaderIO"/> class.
        /// </summary>
        /// <param name="model">The data to be written.</param>
        public HeaderIO(DataModel model)
        {
            this.model = model;
        }

        /// <summary>
        /// Generates a string containing information about the model.
        /// </summary>
        /// <returns>A string containing the text for the meta data that can be written to file.</returns>
        public string Write()
        {
            var sb = new StringBuilder();

            sb.AppendLine($"CAKE-Version: {VersionInfo.CakeVersion}");
            sb.AppendLine($"Name: {model.StudyOptions.Name}");
            sb.AppendLine($"Description: {model.StudyOptions.Description}");
            sb.AppendLine($"MeasurementUnits: {model.StudyOptions.MeasurementUnits}");
            sb.AppendLine($"TimeUnits: {model.StudyOptions.TimeUnits}");
            // The threshold and the study mode are stored as integers, and ReadLine casts the
            // parsed integer back to the enum.
            sb.AppendLine($"DecayTimeThreshold: {((int)model.StudyOptions.DecayTimeThreshold).ToString(CultureInfo.InvariantCulture)}");

            if (model.StudyOptions.SecurityClassifier != null)
            {
                sb.AppendLine($"SecurityClassifier: {model.StudyOptions.SecurityClassifier}");
            }

            // Comments are flattened onto one line: carriage returns are dropped and each newline
            // becomes a literal backslash-n, which ReadLine turns back into a newline. For
            // example, "a\r\nb" is written as "a\\nb" and read back as "a\nb".
            sb.AppendLine($"Comments: {model.StudyOptions.Comments.Replace("\r", string.Empty).Replace("\n", "\\n")}");
            // The fixed yyyy-MM-dd invariant format matches the ParseExact call in ReadLine, so
            // dates round-trip without depending on the locale.
            sb.AppendLine($"Date: {model.StudyOptions.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}");
            sb.AppendLine($"AdvancedReports: {(model.StudyOptions.AdvancedReports ? "Yes" : "No")}");
            sb.AppendLine($"HydrolysisAqueousStudy: {(model.StudyOptions.HydrolysisAqueousStudy ? "Yes" : "No")}");
            sb.AppendLine($"StudyMode: {((int)model.StudyOptions.StudyMode).ToString(CultureInfo.InvariantCulture)}");
            // These two enums are written by name and read back with Enum.Parse.
            sb.AppendLine($"IndividualCharts: {model.StudyOptions.IndividualCharts}");
            sb.AppendLine($"Optimiser: {model.FitOptions.OptimiserType}");
            sb.AppendLine($"ConvergenceTolerance: {model.FitOptions.ConvergenceTolerance.ToString(CultureInfo.InvariantCulture)}");
            sb.AppendLine($"FitStepIterations: {model.FitOptions.FitStepIterations.ToString(CultureInfo.InvariantCulture)}");
            sb.AppendLine($"IRLSMaxIterations: {model.FitOptions.IrlsMaxIterations.ToString(CultureInfo.InvariantCulture)}");
            sb.AppendLine($"IRLSTolerance: {model.FitOptions.IrlsTolerance.ToString(CultureInfo.InvariantCulture)}");

            // The seed line is omitted when no seed is set; on read, a missing line leaves the
            // model's current seed untouched.
            if (model.FitOptions.McmcRandomSeed != null)
            {
                sb.AppendLine($"MCMCRandomSeed: {model.FitOptions.McmcRandomSeed.Value.ToString(CultureInfo.InvariantCulture)}");
            }

            sb.AppendLine($"MCMCIterations: {model.FitOptions.McmcIterations.ToString(CultureInfo.InvariantCulture)}");
            // Only UseAlways writes True; every other extra-solver setting writes False and reads
            // back as DoNotUse.
            sb.AppendLine($"UseSolnp: {(model.FitOptions.UseExtraSolver == ExtraSolverOptions.UseAlways ? bool.TrueString : bool.FalseString)}");
            sb.AppendLine($"{IOStrings.AutomaticHockeyStickBreakpoint}: {model.FitOptions.UseAutomaticHockeyStickBreakPoint.ToString(CultureInfo.InvariantCulture)}");
            sb.AppendLine($"{IOStrings.AutomaticIoreExponent}: {model.FitOptions.UseAutomaticIoreParameters.ToString(CultureInfo.InvariantCulture)}");
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Reads meta data from the file. This method reads one line at a time.
        /// </summary>
        /// <param name="s">A line of text from the file to read.</param>
        public void ReadLine(string s)
        {
            // Splitting at the first colon only keeps any later colons inside the value, e.g.
            // "Comments: a: b" gives key "Comments" and value "a: b". A line with no colon has no
            // second part, and indexing parts[1] throws.
            var parts = s.Split(':', 2);
            // Keys are matched case-insensitively by upper-casing them before comparing with the
            // upper-case case labels.
            var header = parts[0].ToUpperInvariant();
            var value = parts[1].Trim();

            switch (header)
            {
                case "CAKE-VERSION":
                    ParseCakeVersion(value);
                    break;

                case "NAME":
                    model.StudyOptions.Name = value;
                    break;

                case "DESCRIPTION":
                    model.StudyOptions.Description = value;
                    break;

                case "MEASUREMENTUNITS":
                    model.StudyOptions.MeasurementUnits = value;
                    break;

                case "TIMEUNITS":
                    model.StudyOptions.TimeUnits = value;
                    break;

                case "DECAYTIMETHRESHOLD":
                    model.StudyOptions.DecayTimeThreshold = (DecayTimeThreshold)int.Parse(value, CultureInfo.InvariantCulture);
                    break;

                case "SECURITYCLASSIFIER":
                    model.StudyOptions.SecurityClassifier = value;
                    break;

                case "COMMENTS":
                    model.StudyOptions.Comments = value.Replace("\\n", "\n");
                    break;

                case "DATE":
                    model.StudyOptions.Date = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture).Date;
                    break;

                case "ADVANCEDREPORTS":
                    // Any value other than a case-insensitive NO, including an empty value, turns
                    // the flag on.
                    model.StudyOptions.AdvancedReports = value.ToUpperInvariant() != "NO";
                    break;

                case "HYDROLYSISAQUEOUSSTUDY":
                    model.StudyOptions.HydrolysisAqueousStudy = value.ToUpperInvariant() != "NO";
                    break;

                case "STUDYMODE":
                    model.StudyOptions.StudyMode = (StudyMode)int.Parse(value, CultureInfo.InvariantCulture);
                    break;

                case "INDIVIDUALCHARTS":
                    // Enum.Parse here is case-sensitive and throws on a name that matches no
                    // member.
                    model.StudyOptions.IndividualCharts = Enum.Parse<IndividualChartOptions>(value);
                    break;

                case "OPTIMISER":
                    model.FitOptions.OptimiserType = Enum.Parse<OptimiserType>(value);
                    break;

                case "CONVERGENCETOLERANCE":
                    model.FitOptions.ConvergenceTolerance = double.Parse(value, CultureInfo.InvariantCulture);
                    break;

                case "FITSTEPITERATIONS":
                    model.FitOptions.FitStepIterations = int.Parse(value, CultureInfo.InvariantCulture);
                    break;

                case "IRLSMAXITERATIONS":
                    model.FitOptions.IrlsMaxIterations = int.Parse(value, CultureInfo.InvariantCulture);
                    break;

                case "IRLSTOLERANCE":
                    model.FitOptions.IrlsTolerance = double.Parse(value, CultureInfo.InvariantCulture);
                    break;

                case "MCMCRANDOMSEED":
                    model.FitOptions.McmcRandomSeed = int.Parse(value, CultureInfo.InvariantCulture);
                    break;

                case "MCMCITERATIONS":
                    model.FitOptions.McmcIterations = int.Parse(value, CultureInfo.InvariantCulture);
                    break;

                case "USESOLNP":
                    // bool.Parse accepts only True or False (ignoring case and surrounding
                    // whitespace) and throws on anything else.
                    model.FitOptions.UseExtraSolver = bool.Parse(value) ? ExtraSolverOptions.UseAlways : ExtraSolverOptions.DoNotUse;
                    break;

                default:
                    // Keys defined in IOStrings are compared here ignoring case; any other
                    // unrecognised key is ignored without error.
                    if (header.Equals(IOStrings.AutomaticHockeyStickBreakpoint, StringComparison.InvariantCultureIgnoreCase))
                    {
                        model.FitOptions.UseAutomaticHockeyStickBreakPoint = bool.Parse(value);
                    }
                    else if (header.Equals(IOStrings.AutomaticIoreExponent, StringComparison.InvariantCultureIgnoreCase))
                    {
                        model.FitOptions.UseAutomaticIoreParameters = bool.Parse(value);
                    }

                    break;
            }
        }

        private void ParseCakeVersion(string value)
        {
            // fileVersion is set before verification; if Verify or the parse below throws, the
            // exception propagates out of ReadLine.
            fileVersion = value;

            // Verify file input matches version of CAKE
            VersionInfo.Verify(fileVersion, true, true);

            // Only the text before the first space is parsed as the numeric version, e.g. "5.1
            // beta" yields 5.1; text that is not a number stops reading with an ArgumentException.
            if (float.TryParse(fileVersion.Split(' ')[0], System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out float dataVersion))
            {
                model.OriginalFileVersion = dataVersion;
            }
            else
            {
                throw new ArgumentException("Could not determine the file version. Cannot proceed.");
            }
        }

        /// <summary>
        /// This method is called after all lines in the input have been read. This method performs operations that
        /// require the full extent of the data to function.
        /// </summary>
        /// <exception cref="InvalidOperationException">The reader did not identify the file's version in its data.</exception>
        public void Complete()
        {
            // A header without a CAKE-Version line fails here even if all its other settings were
            // read.
            if (fileVersion == null)
            {
                throw new InvalidOperationException("File contained no version header");
            }
        }
    }
}
