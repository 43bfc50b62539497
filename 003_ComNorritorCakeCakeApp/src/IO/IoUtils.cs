using System.Globalization;
using System.Text;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.IO
{
    /// <summary>
    /// Utility functions for reading/writing numbers as strings for the purpose of file read/write</summary>
    /// <remarks>
    /// A central repository of format/unformatting functionality.
    ///
    /// We never write or read numbers in a locale specific way: files are always written in en-US (using invariant culture)
    /// regardless of current user locale on writing
    ///
    /// Files are read assuming en-US, regardless of locale, except there is a fallback mechanism (see below) for
    /// locale specific CAKE 2.x files.
    ///
    /// There are several levels of abstraction here:
    ///
    /// 1. Numeric values: Format/Read double or int values or objects that wrap doubles
    ///
    /// 2. Lists: we read from string[] (the string parts of a split data line) into List&lt;T&gt;, which is how files are read
    /// for data points. This function automatically deals with double or int - based on the parameter type
    ///
    /// 3. Dictionaries: single dictionary (eg code to pKd) and dictionary-of-list (code to list of pH-Kd), which
    /// are used in the FitData objects
    ///
    /// None of the reading functions do trimming on components, which allows support of blank entries (eg null dates). In practice,
    /// CAKE does trim lines before splitting.
    /// </remarks>
    public static partial class IoUtils
    {
        /// <summary>
        /// Return a string representation of the model parameter, which is compatible with corresponding reading of the string</summary>
        public static string ParameterString(ModelParam param, bool inList)
        {
            // Files split data lines on tabs, so a tab delimiter keeps each part of the parameter
            // in its own field; the comma form is used inside lists, where tabs already separate
            // the items.
            var delimiter = inList ? "," : "\t"; // \t delimited in files, but , delimited in cake 2 API string lists
            // The order here (initial, lower, upper, Fixed/Free, Implicit/Explicit) is the field
            // order readers expect; ModelReader takes index 1 as initial and index 4 as the fixed
            // flag after the name.
            var modelParamStr = new[]
            {
                WriteNumberInvariant(param.InitialValue),
                WriteNumber(param.LowerLimit),
                WriteNumber(param.UpperLimit),
                param.IsFixed ? "Fixed" : "Free",
                param.IsImplicit ? "Implicit" : "Explicit"
            };
            return string.Join(delimiter, modelParamStr);
        }

        /// Format a double? as en-US compatible with being read as a double?; a missing value is written as an empty string.
        public static string WriteNumber(double? d)
        {
            // A null limit becomes an empty field, which ReadNullableNumber turns back into null,
            // so "no limit" survives a round trip.
            return d.HasValue ? WriteNumberInvariant(d.Value) : string.Empty;
        }

        /// Format a double as en-US safely/compatible with being read as a double; NaN is written as an empty string.
        public static string WriteNumberInvariant(double d)
        {
            // Writing NaN as empty matches ReadNumber, which returns NaN for an empty field, so
            // NaN also survives a round trip.
            return double.IsNaN(d) ?
                string.Empty :
                d.ToString(CultureInfo.InvariantCulture);
        }

        /// Format any o as some string - this should write a string that ReadList can read back into something equal (when EnsureCorrectTypes is used on the read list, one-- not both-- of these sides)
        /// (excluding object identity and refs to other compartments)
        /// <remarks>
        /// Implementations of this *must* behave identically to the corresponding Read method
        /// Note that a number that is NaN doesn't  == itself -- here we are speaking of objects.
        ///
        /// inList is needed because we use , as a list separator in some files, and must use : within
        /// some fitter implementations. So we'd ideally like something like WriteInList (which is
        /// essentially just ToString for double)
        /// but implementations of parameters or interface models may want to use , for other things
        /// within their string.</remarks>
        public static string Format(object? o, bool inList)
        {
            // Null is rejected here instead of written as empty, because an empty field would read
            // back as NaN or null and not as the original object.
            if (o == null) {
                throw new ArgumentNullException(nameof(o));
            }
            // Order of the cases matters: double and int are themselves IConvertible, and
            // ModelParam must be matched before the general IPersistContent and IConvertible
            // cases.
            switch (o)
            {
                case double d:
                    return WriteNumberInvariant(d);
                case int d:
                    return d.ToString(CultureInfo.InvariantCulture);
                case ModelParam param:
                    return ParameterString(param, inList);
                case IPersistContent persistable:
                    return persistable.Save();
                // Any other IConvertible value (for example a bool or a string) is written
                // invariant, so the file reads the same on every machine locale.
                case IConvertible convertible:
                    return convertible.ToString(CultureInfo.InvariantCulture);
                default:
                    return o.ToString()!;
            }
        }

        /// Formats objectList (formattable) with tab delimiters (used to write a single time point ie pH, code, pH, Kd values to a file)
        /// <remarks>
        /// Always writes doubles in invariant culture, repeatable regardless of machine locale</remarks>
        public static string Format<T>(IList<T> objectList)
        {
            // Each item is preceded by a tab, so the result begins with a tab; a reader splitting
            // the line gets an empty first part unless the line is trimmed first.
            var sb = new StringBuilder();
            foreach (var o in objectList)
            {
                // The comma list form is used because ReadList reads each tab-separated item back,
                // and a tab inside an item would split it in two.
                sb.Append("\t" + Format(o, true)); // write these as lists because we use the reader to read fitter state!
            }
            sb.AppendLine();
            return sb.ToString();
        }

        /// Write dictionary name and contents to a file, whose lines take the form
        /// Name:key:value where value is formattable
        public static void AddDictionary<T>(this StringBuilder sb, string name, Dictionary<string, T> dict)
        {
            // The name is written once and every key:value pair goes on the same line, so ReadDict
            // can read the whole line's parts together.
            sb.Append(name + ":");
            foreach (var kvp in dict)
            {
                // Keys containing ':' would break reading, because ReadDict splits each pair on
                // ':' and takes the first piece as the key.
                sb.Append("\t" + kvp.Key + ":" + Format(kvp.Value, true)); // true means use comma as delimiter (ie a list), since we need : for KV pairs
            }
            sb.AppendLine();
        }

        /// Write Dictionary (String Key, Value List) name and contents to a file, whose lines take the form
        /// Name:key:List-of-value-objects where value is formattable
        public static void AddDictionary<T>(this StringBuilder sb, string name, Dictionary<string, List<T>> dict)
        {
            // Unlike the single-value overload, the name is repeated for each entry, because the
            // list reader treats one line as one key followed by its values.
            foreach (var kvp in dict)
            {
                sb.Append(name + ":");
                // Format(list) ends with a line break, so each entry finishes its own line; the
                // AppendLine after the loop then adds one more, blank line, which the loader
                // skips.
                sb.Append("\t" + kvp.Key + ":" + Format(kvp.Value)); // File lines with KV pairs, so format that with an : separator after the code
            }
            sb.AppendLine();
        }

        /// Write list

        public static void AddList<T>(this StringBuilder sb, string name, IList<T> list)
        {
            sb.Append(name + ":");
            foreach (var t in list)
            {
                // Items use the comma list form so that a ModelParam stays inside one
                // tab-separated field and ReadList can read it back.
                sb.Append("\t" + Format(t, true)); // Use the retrieval of a list, however we use this
            }
            sb.AppendLine();
        }

        /// Does the string s mean NA (as written by CAKE 2.x?)
        /// <remarks>
        /// Used to filter null, empty etc. CAKE3 writes null for NA but CAKE2 writes NA or T or t
        /// for tau (the only time NA can occur in CAKE 2.0)</remarks>

        public static bool IsNA(this string? s) => string.IsNullOrEmpty(s) || s == "NA" || s == "T" || s == "t";

        /// Read double from s, using invariant culture. Will not localise.
        /// <remarks>
        /// NA and empty strings return NaN.</remarks>
        public static double ReadNumber(string s)
        {
            _ = s ?? throw new ArgumentNullException(nameof(s));
            // Exact MaxValue and MinValue strings are checked before parsing, so these sentinel
            // limits come back exactly and not rounded to a nearby value.
            if (s == double.MaxValue.ToString(CultureInfo.InvariantCulture))
            {
                return double.MaxValue;
            }
            if (s == double.MinValue.ToString(CultureInfo.InvariantCulture))
            {
                return double.MinValue;
            }

            // The invariant read throws on bad input, so a malformed number in a current-format
            // file stops the load instead of silently becoming NaN.
            return ReadNumber(s, CultureInfo.InvariantCulture, true);
        }

        /// Read double from s, using the culture specified
        /// <remarks>
        /// NA and empty strings return NaN.</remarks>
        public static double ReadNumber(string s, IFormatProvider culture, bool throwOnFail)
        {
            // Surrounding whitespace and the NA markers ("NA", "T", "t") read as NaN, but parsing
            // itself uses the untrimmed string.
            if (s.Trim().Length == 0 || s.Trim().IsNA())
            {
                return double.NaN;
            }
            // NumberStyles.Float allows a sign, a decimal point and an exponent but not thousands
            // separators, so "1,000" fails in the invariant culture.
            if (!double.TryParse(s, NumberStyles.Float, culture, out var result))
            {
                if (throwOnFail)
                {
                    throw new FormatException($"The entry \"{s}\" in the file was not recognised as a valid number.");
                }
                return double.NaN;
            }
            return result;
        }
        /// This handles the legacy cases where CAKE 2.x or 3.xx write files that may be in the local
        /// culture's -or- the invariant culture's versions of numbers. In short, it reads the number in
        /// EITHER culture, trying current first and foremost.
        public static double ReadNumberLocalOrInvariant(string s, bool throwOnFail)
        {
            // The current culture is tried first and without throwing; a NaN result, whether from
            // a failed parse or an NA field, falls back to the invariant parse, which may throw.
            var n = ReadNumber(s, CultureInfo.CurrentCulture, false);
            // In a comma-decimal culture "1.5" may parse as 15, because '.' is that culture's
            // group separator, so the current-culture result wins whenever it succeeds.
            return double.IsNaN(n) ? ReadNumber(s, CultureInfo.InvariantCulture, throwOnFail) : n;
        }

        /// Read double? from s, using invariant culture. Will not localise.
        /// <remarks>
        /// Empty strings return null, corresponding with writing nulls.</remarks>
        public static double? ReadNullableNumberInvariant(string s)
        {
            _ = s ?? throw new ArgumentNullException(nameof(s));
            // Same exact-match handling of the MaxValue and MinValue sentinels as in ReadNumber.
            if (s == double.MaxValue.ToString(CultureInfo.InvariantCulture))
            {
                return double.MaxValue;
            }
            if (s == double.MinValue.ToString(CultureInfo.InvariantCulture))
            {
                return double.MinValue;
            }

            return ReadNullableNumber(s, CultureInfo.InvariantCulture);
        }

        /// Read double? from s, using the culture specified
        /// <remarks>
        /// Empty strings return null, corresponding with writing nulls.</remarks>
        public static double? ReadNullableNumber(string s, IFormatProvider culture) =>
            s.Trim().Length <= 0 ? (double?)null : ReadNumber(s, culture, true);

        /// Reads a (key, single-value) string dictionary from parts
        /// <remarks>
        /// This reads back dictionaries of &lt;string,T&gt; into, and so is opposite of AddDictionary.
        /// s is partString pairs of type (key:value) for generic T
        /// </remarks>
        public static void ReadDict<T>(string[] parts, Dictionary<string, T> into)
        {
            foreach (var p in parts)
            {
                // A value containing ':' is split into more than two pieces; numeric types read
                // only the second piece, while other types take the whole remainder of the pair.
                var kv = p.Split(':');
                // A malformed pair stops reading the rest of the parts, but keeps the pairs
                // already added, so a half-typed entry does not throw.
                if (kv.Length < 2)
                {
                    return; // User may be partway through editing, after a comma or nothing and autorecalc fires
                }
                if (typeof(T) == typeof(double) || typeof(T) == typeof(int))
                {
                    // ReadNumber returns a double; for int the conversion rounds, and a NaN from
                    // an empty field makes Convert throw.
                    into[kv[0]] = (T)Convert.ChangeType(ReadNumber(kv[1]), typeof(T), CultureInfo.InvariantCulture);
                }
                else // nothing else is allowed in reading if we do this
                {
                    // The remainder after "key:" is taken from the original part, so colons inside
                    // the value are kept.
                    into[kv[0]] = MakeObject<T>(p.Substring(kv[0].Length + 1));
                } // note that this might throw even when IsAssignableFrom is asserted prior to calling this, eg when using unknown text
            }
        }

        /// Reads a (key, list-of-values) string dictionary that has been written in key/list of value form (ie value could be a json string for double?, can't use commas)
        public static void ReadDict<T>(string[] parts, Dictionary<string, List<T>> into)
        {
            // The first part holds "key:" and the rest are the list values, matching what the list
            // overload of AddDictionary writes.
            if (parts.Length == 0)
            {
                return; // User may be partway through editing, after a comma or nothing and autorecalc fires
            }
            var kv = parts[0].Split(':');
            if (kv.Length < 2)
            {
                return; // User may be partway through editing, after a comma or nothing and autorecalc fires
            }
            var list = new List<T>();
            // Any text after the colon in the first part is ignored; the values come only from the
            // following tab-separated parts.
            ReadList(parts.Skip(1).ToArray(), list); // Read all the other parts of the list into the list
            into[kv[0]] = list; // Add to the dictionary
        }

        /// Reads a string list into the typed list List of T. Note the string[] is made from a split string so the zeroth element
        /// is the first value, the first value is not, for example, the name of the list.
        /// <remarks>
        /// The intended usage here is that we had to write the list as a list becauase ModelParams have to be lists, yet doubles have IFormattable, so
        /// Format can only produce a list.
        ///
        /// Let's optimise in the case where the whole list is only KNOWN (not cast!!) to be a type that we can convert: this is used for doubles mainly.
        /// </remarks>
        public static void ReadList<T>(string[] parts, List<T> into)
        {
            // If we instantiate an object for IPersist, we want to save effort and use just the one instance for insertions in this list.
            IPersistContent? iPersistInstance = null;
            foreach (var p in parts)
            {
                // Numeric lists go through ReadNumber, so empty or NA items become NaN for double
                // and throw for int.
                if (typeof(T) == typeof(double) || typeof(T) == typeof(int)) // common enough
                {
                    into.Add((T)Convert.ChangeType(ReadNumber(p), typeof(T), CultureInfo.InvariantCulture));
                }
                else if (typeof(IPersistContent).IsAssignableFrom(typeof(T))) // Needed for parameters of LinearRangeBasic
                {
                    // We can't have partitions because they don't take constructor arguments, so we will need to reconstruct the instance using our bespoke reader
                    iPersistInstance ??= Activator.CreateInstance(typeof(T), true) as IPersistContent;
                    // One instance acts as a reader for the whole list; Read must return a new
                    // object each time, or every element would share it.
                    into.Add((T)iPersistInstance!.Read(p));
                }
                else
                {
                    // MakeObject handles any other type, including ModelParam, which is written in
                    // its comma list form.
                    into.Add(MakeObject<T>(p)); // This will work with Model Params.
                }
            }
        }
    }
}
