/*
 * Builds RTF text for reports: formatted numbers with missing-value placeholders, escaped strings,
 * heading paragraphs, and a stylesheet made from a fixed set of paragraph styles. All number
 * formatting goes through the private Num(double, string, ...) overload, which turns NaN into a
 * MissingValueType label, returns "0" for values very close to zero, and escapes the formatted
 * text. The Rtf variants wrap that same result in braces to make an RTF group. Styles is filled
 * once by the static constructor and read by GetRtfStylesheet and StyleText. GetStyle copies the
 * key's id onto the Style before FormatStyle emits it as \s, so StyleText and the stylesheet use
 * the same style numbers.
 */
using Com.Norritor.Cake.CakeApp.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Com.Norritor.Cake.CakeApp.Model
{
    public static class StringFormatter
    {
        /// <summary>
        /// The offset is added to every style id, so both the \s numbers in the stylesheet and
        /// those written by StyleText move together.
        /// </summary>
        private const int StyleOffset = 0;

        /// <summary>
        /// StyleIdentifier does not override Equals or GetHashCode, so keys compare by reference.
        /// Lookups by id or name therefore scan the entries in GetStyle instead of indexing the
        /// dictionary.
        /// </summary>
        private static readonly Dictionary<StyleIdentifier, Style> Styles;
        /// <summary>
        /// Maps a heading level to the RTF font size, which RTF gives in half-points, so level 1 is
        /// 32 (16 pt) and level 2 is 28 (14 pt). Only these two levels are accepted by
        /// WrapAsHeading.
        /// </summary>
        private static readonly Dictionary<int, int> HeadingFontSizeDictionary;

        static StringFormatter()
        {
            Styles = new Dictionary<StyleIdentifier, Style>();
            HeadingFontSizeDictionary = new Dictionary<int, int>
            {
                { 1, 32 },
                { 2, 28 },
            };

            // A plain string becomes a Style through the implicit conversion, which sets no base
            // style and no outline level.
            Styles[new StyleIdentifier(0 + StyleOffset, "Normal")] = @"\f0\ql\fs20\sb60\sa60";
            Styles[new StyleIdentifier(1 + StyleOffset, "CAKE Title")] = new Style(@"\f0\b\ql\fs24\sb200\sa0", -1, -1);
            Styles[new StyleIdentifier(2 + StyleOffset, "CAKE Sequence Header")] = new Style(@"\f0\b\ql\sb180\sa60\keepn\fs32", -1, -1);
            Styles[new StyleIdentifier(3 + StyleOffset, "CAKE Step Header")] = new Style(@"\f0\b\ql\fs28\sb180\keepn\sa60", -1, -1);
            Styles[new StyleIdentifier(4 + StyleOffset, "CAKE Section Header")] = new Style(@"\f0\b\ql\fs24\sb120\keepn\sa60", -1, -1);
            // From here on, styles with basedOn 0 build on "Normal" (id 0 + StyleOffset). The
            // stylesheet refers to that base, and inline use copies its definition first.
            Styles[new StyleIdentifier(5 + StyleOffset, "Subtitle")] = new Style(@"\b\sb120\sa120\fs32", 0, -1);
            Styles[new StyleIdentifier(6 + StyleOffset, "End Notes")] = new Style(@"\brdrt\brdrs", 0, -1);
            Styles[new StyleIdentifier(7 + StyleOffset, "Table Caption")] = new Style(@"\b\sb120\keepn\sa0", 0, -1);
            Styles[new StyleIdentifier(8 + StyleOffset, "Footer")] = new Style(@"\i\fs16", 0, -1);
        }


        /// <summary>
        /// Produce the text for a heading.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="headingLevel">The heading level.</param>
        /// <returns>The text.</returns>
        public static string WrapAsHeading(this string text, int headingLevel)
        {
            // Any level other than 1 or 2 throws, for example 3 or 0.
            if (!HeadingFontSizeDictionary.TryGetValue(headingLevel, out var fontSize))
            {
                throw new ArgumentException($"The given heading level is not supported. Expected one of {string.Join(", ", HeadingFontSizeDictionary.Keys)}, got {headingLevel}", nameof(headingLevel));
            }

            // RTF outline levels start at zero, so heading level 1 becomes \outlinelevel0 and is
            // paired with style \s1.
            var outlineLevel = headingLevel - 1;
            // The text is concatenated without escaping, so any backslash or brace in it is read
            // as RTF markup. The paragraph closes with \par and two closing braces, one for the
            // inner character group and one for the outer \pard group.
            string heading = @"{\pard\plain" +
                             " " + "\\ltrpar" +
                             "\\s" + headingLevel +
                             @"\ql" +
                             " " + "\\li0\\ri0" +
                             "\\sb240" +
                             "\\sa60" +
                             "\\keepn" +
                             "\\nowidctlpar" +
                             "\\wrapdefault" +
                             "\\faauto" +
                             "\\outlinelevel" + outlineLevel +
                             "\\rin0\\lin0" +
                             "\\itap0" +
                             "\\pararsid8076214" +

                             // This text is for an ltr environment (the majority of text, e.g., English).
                             @" \rtlch" + 
                             @"\fcs1 " +
                             "\\ab" +
                             "\\af31503" + // Required for Arial HH
                             "\\afs" + fontSize +
                             "\\alang1025" +
                             @" \ltrch" +
                             @"\fcs0 " +
                             "\\b" +
                             "\\fs" + fontSize +
                             "\\lang2057" +
                             "\\langfe2057" +
                             "\\loch" +
                             "\\af31502" + // Required for Arial H
                             "\\hich" +
                             "\\af31502" + // Required for Arial H
                             "\\dbch" +
                             "\\af31501" +
                             "\\cgrid" +
                             "\\langnp2057" +
                             @"\langfenp2057 " +

                             // This text is for a right-to-left environment (e.g., Hebrew).
                             @"{\rtlch\fcs1 " + 
                             "\\af31503" + // Required for Arial HH
                             @" \ltrch" +
                             @"\fcs0 " +
                             "\\insrsid3480696 " +
                             "\\hich" +
                             @"\af31502\dbch" +
                             "\\af31501" +
                             "\\loch" +
                             "\\f31502 " +
                             text +
                             " \\par }}";

            return heading;
        }

        /// <summary>
        /// Renders the initial value.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="shouldAllowAutomaticText">if set to <c>true</c> [should allow automatic text].</param>
        /// <returns>A printed representation of the initial value or, where appropriate, the text "Automatic".</returns>
        public static string RenderInitialValueForInitialsTable(KeyValuePair<string, ModelParam> parameter, bool shouldAllowAutomaticText, CultureInfo locale)
        {
            // Only the parent's tb, k and N keys can show "Automatic", and only when the caller
            // allows it. Every other parameter prints its InitialValue as a braced number with 4
            // significant figures.
            if (shouldAllowAutomaticText && 
                (parameter.Key.Equals(ModelParameterNames.tb + "_Parent", StringComparison.InvariantCulture) || 
                 parameter.Key.Equals(ModelParameterNames.k + "_Parent", StringComparison.InvariantCulture) ||
                 parameter.Key.Equals(ModelParameterNames.N + "_Parent", StringComparison.InvariantCulture)))
            {
                return "Automatic";
            }

            return NumRtf(parameter.Value.InitialValue, locale);
        }

        /// <summary>
        /// Parameter Bounds
        /// </summary>
        /// <param name="param">The parameter</param>
        /// <returns>a parameter bounds printable as text</returns>
        public static string BoundsText(ModelParam param, CultureInfo locale)
        {
            // Implicit parameters show "N/A" whatever their limits are.
            if (param.IsImplicit)
            {
                return MissingValueType.NotApplicable.ToReportString();
            }

            // If neither limit is set the result is an empty string. If only one is set, the
            // missing side reads "(unbounded)", so lower 0 with no upper bound gives "0 to
            // (unbounded)". The lower bound goes through Num and the upper through NumRtf, so only
            // the upper value is wrapped in braces.
            return (param.LowerLimit != null || param.UpperLimit != null ?
                    ((param.LowerLimit == null ? "(unbounded)" : Num(param.LowerLimit.Value, locale)) +
                     " to " +
                     (param.UpperLimit == null ? "(unbounded)" : NumRtf(param.UpperLimit.Value, locale))) : string.Empty);
        }

        /// <summary>
        /// Escape rtf markup
        /// </summary>
        /// <param name="s">a string</param>
        /// <returns>the same string escaped against backslashes, newlines, curly brackets, and unicode</returns>
        public static string EscapeRtf(string s)
        {
            // Null and empty input both return an empty string instead of throwing.
            if (String.IsNullOrEmpty(s))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            foreach (var c in s)
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    sb.Append("\\" + c);
                }
                else if (c == '\n')
                {
                    // A newline becomes an RTF line break, and the raw newline is kept after it
                    // for readability in the source.
                    sb.Append("\\line\n");
                }
                else if (c <= 127)
                {
                    sb.Append(c);
                }
                else if (c <= 255)
                {
                    // Characters 128 to 255 use the hex escape, so 'é' (233) becomes \'E9.
                    sb.Append("\\'" + Convert.ToByte(c).ToString("X2", CultureInfo.InvariantCulture));
                }
                else
                {
                    sb.Append("\\u" + (Convert.ToUInt32(c)) + "?");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// A null value gives "N/A". A value above the threshold is shown as the threshold, without
        /// decimals and in the current culture rather than the locale argument: with a threshold of
        /// 1000, the value 1500 prints as "&gt;1,000" in English cultures. Values at or below the
        /// threshold are formatted by Num with the given significant figures.
        /// </summary>
        private static string DecayNum(double? d, int sigFigs, CultureInfo locale, int decayTimeThreshold)
        {
            if (d is null)
            {
                return MissingValueType.NotApplicable.ToReportString();
            }

            return d > decayTimeThreshold ? ">" + decayTimeThreshold.ToString("N0", CultureInfo.CurrentCulture) : Num(d.Value, locale, sigFigs);
        }

        /// <summary>
        /// A number optimised for half-life values when lying flat against a given threshold value. Does not guess as to where superscripts stop and start
        /// </summary>
        /// <param name="d">half life value</param>
        /// <param name="decayTimeThreshold">the threshold beyond which a value can be considered "pinned flat"</param>
        /// <returns>a number optimised for half-life values when lying flat against a given threshold value. Does not guess as to where superscripts stop and start</returns>
        public static string DecayNumRtf(double? d, int sigFigs, CultureInfo locale, int decayTimeThreshold)
        {
            return "{" + DecayNum(d, sigFigs, locale, decayTimeThreshold) + "}";
        }

        /// <summary>
        /// If the number is close enough to zero, just return 0.
        /// Tolerance chosen arbitrarily.
        /// </summary>
        /// <param name="d">The number.</param>
        public static string Num(double d, CultureInfo locale, int sigFigs = 4, MissingValueType missingValueType = MissingValueType.NotDetermined)
        {
            // Uses the general format with sigFigs significant digits, so 1234.567 with the
            // default of 4 becomes "1235". The decimal separator comes from the locale.
            return Num(d, "G" + sigFigs.ToString(), locale, missingValueType);
        }

        public static string NumRtf(double d, CultureInfo locale, int sigFigs = 4, MissingValueType missingValueType = MissingValueType.NotDetermined)
        {
            return "{" + Num(d, locale, sigFigs, missingValueType) + "}";
        }

        /// <summary>
        /// Switches to scientific notation with two decimals when the value's magnitude is more
        /// than maxExp powers of baseNum away from 1. With base 10 and maxExp 3, 0.00012 has log
        /// about -3.92 and gives "1.20E-004", while 12.5 stays in general format. Zero has a log of
        /// minus infinity and takes the E2 branch, where the inner Num returns "0". A negative
        /// value has a NaN log, so the comparison is false and it is printed in general format.
        /// </summary>
        internal static string Num(double d, int baseNum, int maxExp, CultureInfo locale, MissingValueType missingValueType = MissingValueType.NotDetermined, int sigFigs = 4)
        {
            if (double.IsNaN(d))
            {
                return missingValueType.ToReportString();
            }
            return Math.Abs(Math.Log(d, baseNum)) > maxExp ? Num(d, "E2", locale, missingValueType) : Num(d, locale, sigFigs, missingValueType);
        }

        internal static string NumRtf(double d, int baseNum, int maxExp, CultureInfo locale, MissingValueType missingValueType = MissingValueType.NotDetermined, int sigFigs = 4)
        {
            return "{" + Num(d, baseNum, maxExp, locale, missingValueType, sigFigs) + "}";
        }

        private static string Num(double d, string format, CultureInfo locale, MissingValueType missingValueType)
        {
            // Magnitudes below 1e-200 print as "0" whatever the format, which avoids output such
            // as "1E-250" for results that are effectively zero.
            if(!double.IsNaN(d) && Math.Abs(d) < 1e-200)
            {
                return "0";
            }
            return (double.IsNaN(d) ? missingValueType.ToReportString() : d.ToString(format, locale).GetRtfUnicodeEscapedString()) ?? "";
        }

        /// <param name="d">number</param>
        /// <param name="locale">locale</param>
        public static string NumRtf(double d, string format, CultureInfo locale, MissingValueType missingValueType = MissingValueType.NotDetermined)
        {
            return "{" + Num(d, format, locale, missingValueType) + "}";
        }

        /// <summary>
        /// Gets the rtf stylesheet.
        /// </summary>
        public static string GetRtfStylesheet()
        {
            StringBuilder sa = new StringBuilder();

            sa.Append(@"{\stylesheet");
            foreach (var o in Styles)
            {
                // Each entry is written as {\sN<definition> Name;}. Here GetText(true) refers to a
                // base style with \sbasedon instead of copying its definition.
                sa.Append("{" + @"\s" + o.Key.Id + o.Value.GetText(true) + " " + o.Key.Name + ";}");
            }

            sa.Append('}');

            return sa.ToString();
        }

        /// <summary>
        /// This holds the style number and display name used in the stylesheet. Styles are found by
        /// scanning for Id or Name, not by key equality.
        /// </summary>
        private class StyleIdentifier
        {
            internal StyleIdentifier(int id, string name)
            {
                this.Id = id;
                this.Name = name;
            }

            internal int Id { get; private set; }

            internal string Name { get; private set; }
        }

        private class Style
        {
            internal Style(string definition, int basedOn, int outlineLevel)
            {
                this.Definition = definition;
                this.BasedOn = basedOn;
                this.OutlineLevel = outlineLevel;
            }

            /// <summary>
            /// Id is set only by GetStyle, from the matching key. FormatStyle reads it, so a Style
            /// that did not come from GetStyle would emit \s0.
            /// </summary>
            internal int Id { get; set; }

            /// <summary>
            /// BasedOn and OutlineLevel use -1 to mean none.
            /// </summary>
            private int BasedOn { get; }

            private int OutlineLevel { get; }

            private string Definition { get; }

            public static implicit operator Style(string s)
            {
                return new Style(s, -1, -1);
            }

            public override string ToString()
            {
                return GetText(false);
            }

            /// <summary>
            /// Inline use (inHeader false) puts the base style's full text before this definition,
            /// recursively. Stylesheet use appends \sbasedonN instead. For "Footer", inline gives
            /// "\f0\ql\fs20\sb60\sa60\i\fs16", and in the stylesheet it gives "\i\fs16\sbasedon0".
            /// </summary>
            internal string GetText(bool inHeader)
            {
                string text = string.Empty;
                if (this.BasedOn >= 0 && inHeader == false)
                {
                    text = GetStyle(this.BasedOn).GetText(inHeader);
                }

                text = text + this.Definition;

                if (this.OutlineLevel >= 0)
                {
                    text += @"\outlinelevel" + this.OutlineLevel;
                }

                if (this.BasedOn >= 0 & inHeader == true)
                {
                    text += @"\sbasedon" + this.BasedOn;
                }

                return text;
            }
        }

        /// <summary>
        /// Gets a style by id.
        /// </summary>
        /// <param name="id">The id.</param>
        private static Style GetStyle(int id)
        {
            // This returns the first style whose Id matches, or null when none does. Callers such
            // as StyleText turn null into an empty string.
            foreach (var o in Styles)
            {
                if (o.Key.Id == id)
                {
                    o.Value.Id = id;
                    return o.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets a style by name.
        /// </summary>
        /// <param name="name">The name.</param>
        private static Style GetStyle(string name)
        {
            foreach (var o in Styles)
            {
                if (o.Key.Name == name)
                {
                    o.Value.Id = o.Key.Id;
                    return o.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Formats the style.
        /// </summary>
        /// <param name="style">The style.</param>
        private static string FormatStyle(Style style)
        {
            // This produces the inline style text followed by \sN and a space, ready to go in
            // front of paragraph text.
            return style?.ToString() + @"\s" + style.Id + @" ";
        }

        /// <summary>
        /// Styles the text.
        /// </summary>
        /// <param name="id">The id.</param>
        public static string StyleText(int id)
        {
            Style s = GetStyle(id);
            if (s == null)
            {
                return string.Empty;
            }

            return FormatStyle(s);
        }

        /// <summary>
        /// Styles the text.
        /// </summary>
        /// <param name="name">The name.</param>
        public static string StyleText(string name)
        {
            Style s = GetStyle(name);
            if (s == null)
            {
                return string.Empty;
            }

            return FormatStyle(s);
        }

        /// <summary>
        /// Converts any unicode to rtf-appropriate unicode
        /// </summary>
        /// <param name="s">any string</param>
        public static string GetRtfUnicodeEscapedString(this string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var c in s)
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    sb.Append("\\" + c);
                }
                else if (c <= 127)
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append("\\u" + (Convert.ToUInt32(c)) + "?");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Converts a missing value type to a string to be inserted into a report.
        /// </summary>
        /// <param name="missingValueType">The missing value type.</param>
        /// <returns>The string.</returns>
        /// <exception cref="System.ArgumentException"></exception>
        internal static string ToReportString(this MissingValueType missingValueType)
        {
            // Each missing-value kind needs a case here; any other value throws.
            switch (missingValueType)
            {
                // For example, a NaN passed to Num with the default NotDetermined type prints as
                // "n.d.".
                case MissingValueType.NotApplicable:
                    return "N/A";
                case MissingValueType.NotDetermined:
                    return "n.d.";
                case MissingValueType.NotRequired:
                    return "n.r.";
                case MissingValueType.NotTested:
                    return "not tested";
                case MissingValueType.NotConverged:
                    return "not converged";
                case MissingValueType.MissingDueToImplicitModel:
                    return "implicit";
                case MissingValueType.Fixed:
                    return "fixed";
                case MissingValueType.MsSpecified:
                    return "MS specified";
                default:
                    throw new ArgumentException($"Unexpected argument value: {missingValueType}.");
            }
        }
    }
}
