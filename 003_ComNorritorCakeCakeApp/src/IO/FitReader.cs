/*
 * Rebuilds completed fit sequences from saved text, one line at a time. Each line is split at its
 * first colon into a keyword and tab-separated parts. NewSequence starts a sequence and clears the
 * current fit and compartment, and BeginInitialState/EndInitialState bracket a block whose parent
 * compartment comes from a nested ModelReader. All other keywords go to ParseNonStructuralElement.
 * The helpers write into the sequence, fit or compartment that is current, so value lines must
 * follow the line that set that object. The constructor empties Model.CompletedFits.
 */
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Com.Norritor.Cake.CakeApp.IO
{
    public partial class FitReader : IReader
    {
        private CompartmentResults currentCompartment;
        private FitResults currentFit;
        private CompletedFitSequence currentSequence;
        private bool readingTopology;
        private ModelReader modelReader;

        public DataModel Model { get; }
        // Load-time save backup of DT50 K1/K2, which are only intermittently saved
        private readonly Dictionary<string, double> currentLegacyHalfLives = new Dictionary<string, double>();

        public FitReader(DataModel model)
        {
            Model = model;

            // Clear any existing completed fits
            model.CompletedFits.Clear();
        }

        public void ReadLine(string line)
        {
            // l keeps the whole line because line is reassigned to the text after the colon;
            // "NewSequence: S1\tM\tO" gives keyword "NewSequence" and parts S1, M, O, while a line
            // with no colon gives the trimmed line as keyword and no parts.
            var ci = line.IndexOf(':');
            var l = line;
            (string keyword, string[] parts) = ci < 0
                ? (line.Trim(), Array.Empty<string>())
                : (line.Substring(0, ci).TrimStart(' ', '\t'),
                   (line = line.Substring(ci + 1).TrimStart(' ', '\t')).Split('\t'));
            switch (keyword)
            {
                case "NewSequence":
                    // New data section
                    if (parts.Length < 1)
                        throw new InvalidDataException("Sequence entry with no data part: " + line);
                    // Metamodel and input options are read only when there are at least three
                    // parts, so a two-part entry marks both as unknown.
                    var metamodel = parts.Length < 3 ? "(unknown)" : parts[1];
                    var inputOptions = parts.Length < 3 ? "(unknown)" : parts[2];
                    currentSequence = new CompletedFitSequence(parts[0], null, new FitOptions(), metamodel, inputOptions);
                    Model.CompletedFits.Add(currentSequence);
                    currentFit = null;
                    currentCompartment = null;
                    break;
                case "EndInitialState":
                    readingTopology = false;
                    // BeginInitialState must come first, since it creates the modelReader read
                    // here.
                    currentSequence.InitialModelState = modelReader.GetCompartment("Parent");
                    break;
                case "BeginInitialState":
                    readingTopology = true;
                    modelReader = new ModelReader(null, Model.OriginalFileVersion);
                    break;
                default:
                    ParseNonStructuralElement(line, l, keyword, parts, ci);
                    break;
            }
        }

        /// <summary>
        /// Reads fit options by position: 0 optimiser, 1 fit step iterations, 2 convergence
        /// tolerance, 3 IRLS iterations, 4 IRLS tolerance, 5 nullable MCMC seed, 6 MCMC iterations.
        /// Part 7 is read as a bool only when there are more than eight parts. When part 9 is
        /// present its integer value overwrites that setting, and parts 10 and 11 are read when
        /// there are more than ten parts.
        /// </summary>
        private void ParseFitOptions
            (IList<string> parts)
        {
            currentSequence.Options.OptimiserType = Enum.Parse<OptimiserType>(parts[0]);
            currentSequence.Options.FitStepIterations = int.Parse(parts[1], CultureInfo.InvariantCulture);
            currentSequence.Options.ConvergenceTolerance = double.Parse(parts[2], CultureInfo.InvariantCulture);
            currentSequence.Options.IrlsMaxIterations = int.Parse(parts[3], CultureInfo.InvariantCulture);
            currentSequence.Options.IrlsTolerance = double.Parse(parts[4], CultureInfo.InvariantCulture);
            currentSequence.Options.McmcRandomSeed = (int?)IoUtils.ReadNullableNumberInvariant(parts[5]);
            currentSequence.Options.McmcIterations = int.Parse(parts[6], CultureInfo.InvariantCulture);
            if (parts.Count > 8)
            {
                currentSequence.Options.UseExtraSolver = bool.Parse(parts[7]) ? ExtraSolverOptions.UseAlways : ExtraSolverOptions.DoNotUse;
            }
            if(parts.Count > 9)
            {
                currentSequence.Options.UseExtraSolver = (ExtraSolverOptions)int.Parse(parts[9], CultureInfo.InvariantCulture);
            }
            if(parts.Count > 10)
            {
                currentSequence.Options.UseAutomaticHockeyStickBreakPoint = bool.Parse(parts[10]);
                currentSequence.Options.UseAutomaticIoreParameters = bool.Parse(parts[11]);
            }
        }

        private void ParseDt50Dt90
            (string originalLine, int ci)
        {
            // Re-parses from the original line so the values after the colon are split here,
            // trimming only spaces.
            var decayFactorPart = originalLine.Substring(ci + 1).TrimStart(' ');
            var decayFactors = decayFactorPart.Split('\t');
            if (currentCompartment == null)
                throw new NullReferenceException("Decay factors with no CompartmentResults: " + decayFactorPart);
            if (decayFactors.Length < 2)
            {
                throw new InvalidDataException
                    ("Decay factors with insufficient data (expect DT50 DT90): " + decayFactorPart);
            }
            currentCompartment.Dt50 = IoUtils.ReadNumber(decayFactors[0]);
            currentCompartment.Dt90 = IoUtils.ReadNumber(decayFactors[1]);
            // With fewer than four values, Parent takes the saved k1 and k2 half-lives and any
            // other compartment gets NaN.
            if (decayFactors.Length < 4)
            {
                var isParent = currentCompartment.Name.Equals("Parent", StringComparison.InvariantCulture);
                currentCompartment.Dt50K1 = isParent && currentLegacyHalfLives.TryGetValue("k1", out var k1)
                    ? k1
                    : double.NaN;
                currentCompartment.Dt50K2 = isParent && currentLegacyHalfLives.TryGetValue("k2", out var k2)
                    ? k2
                    : double.NaN;
            }
            else
            {
                currentCompartment.Dt50K1 = IoUtils.ReadNumber(decayFactors[2]);
                currentCompartment.Dt50K2 = IoUtils.ReadNumber(decayFactors[3]);
            }
            // Distances are read only when there are exactly six values.
            if (decayFactors.Length == 6)
            {
                currentCompartment.Dist50 = IoUtils.ReadNumber(decayFactors[4]);
                currentCompartment.Dist90 = IoUtils.ReadNumber(decayFactors[5]);
            }
        }

        private void ParseSystemParameters(string line)
        {
            var fields = line.Split('\t');
            // Five fields are required; a sixth supplies the water pore volume.
            if (fields.Length < 5)
            {
                throw new InvalidDataException("Not all sytem parameters are present: " + line);
            }
            currentFit.SystemParameters.SedimentMass = IoUtils.ReadNumber(fields[0]);
            currentFit.SystemParameters.ColumnSedRatio = IoUtils.ReadNumber(fields[1]);
            currentFit.SystemParameters.WaterColumnVolume = IoUtils.ReadNumber(fields[2]);
            currentFit.SystemParameters.OrganicCarbon = IoUtils.ReadNumber(fields[3]);
            currentFit.SystemParameters.Koc = IoUtils.ReadNumber(fields[4]);
            if (fields.Length > 5)
            {
                currentFit.SystemParameters.WaterPoreVolume = IoUtils.ReadNumber(fields[5]);
            }
        }

        private bool TryParseParameterCorrelationMatrix(string line, string word, string[] parts)
        {
            // For a keyword such as "ParamCorrelation_k1" the parameter name is "k1". A bare
            // 17-character prefix returns false, so the caller can try other handlers. On a match,
            // the parts are merged into that parameter's correlation dictionary, which is created
            // the first time the name is seen.
            if (word.Length <= 17 || word.Substring(0, 17) != "ParamCorrelation_") return false;
            if (currentFit == null)
                throw new NullReferenceException("ParamCorrelation with no Step: " + line);
            var paramName = word.Substring(17);
            if (!currentFit.ParamCorrelations.TryGetValue(paramName, out var cs))
            {
                cs = new Dictionary<string, double>();
                currentFit.ParamCorrelations[paramName] = cs;
            }
            IoUtils.ReadDict(parts, cs);
            return true;
        }

        public void Complete()
        {
        }
    }
}
