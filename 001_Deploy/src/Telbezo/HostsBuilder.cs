namespace Telbezo.Deploy
{
    /// <summary>
    /// Edits the text of a hosts file. Lines that are not touched are kept exactly as they were,
    /// so Build returns the original content when nothing changed.
    /// </summary>
    public class HostsBuilder
    {
        private readonly List<string> _lines;
        private readonly string _newLine;

        public HostsBuilder(string content)
        {
            _newLine = content.Contains("\r\n") ? "\r\n" : "\n";
            _lines = content.Replace("\r\n", "\n").Split('\n').ToList();
        }

        /// <summary>
        /// Makes the hostname resolve to the ip: nothing changes when that entry exists, otherwise
        /// the hostname is taken off other addresses and a line "ip hostname" is appended.
        /// </summary>
        public HostsBuilder Add(string ip, string hostname)
        {
            for (var i = 0; i < _lines.Count; i++)
            {
                var (address, names, _) = ParseLine(_lines[i]);
                if (address == ip && names.Contains(hostname, StringComparer.OrdinalIgnoreCase))
                {
                    return this;
                }
            }

            Remove(hostname);

            // The file normally ends with a line break, which leaves an empty last element.
            var index = _lines.Count > 0 && _lines[^1].Length == 0 ? _lines.Count - 1 : _lines.Count;
            _lines.Insert(index, ip + "\t" + hostname);
            if (index == _lines.Count - 1)
            {
                _lines.Add(string.Empty);
            }
            return this;
        }

        /// <summary>
        /// Takes the hostname off every line; a line left without hostnames is dropped.
        /// </summary>
        public HostsBuilder Remove(string hostname)
        {
            for (var i = _lines.Count - 1; i >= 0; i--)
            {
                var (address, names, comment) = ParseLine(_lines[i]);
                if (address == null || !names.Contains(hostname, StringComparer.OrdinalIgnoreCase))
                {
                    continue;
                }

                var rest = names.Where(x => !string.Equals(x, hostname, StringComparison.OrdinalIgnoreCase)).ToArray();
                if (rest.Length == 0)
                {
                    _lines.RemoveAt(i);
                }
                else
                {
                    _lines[i] = address + "\t" + string.Join(" ", rest) + comment;
                }
            }
            return this;
        }

        /// <summary>
        /// Hostname to ip; the first line naming a host wins, as with the resolver.
        /// </summary>
        public IReadOnlyDictionary<string, string> GetEntries(bool lowercase)
        {
            var entries = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in _lines)
            {
                var (address, names, _) = ParseLine(line);
                if (address == null)
                {
                    continue;
                }
                foreach (var name in names)
                {
                    entries.TryAdd(lowercase ? name.ToLowerInvariant() : name, address);
                }
            }
            return entries;
        }

        public string Build()
        {
            return string.Join(_newLine, _lines);
        }

        /// <summary>
        /// Splits "ip name1 name2 # comment"; comment lines and empty lines have no address.
        /// </summary>
        private static (string? address, string[] names, string comment) ParseLine(string line)
        {
            var hash = line.IndexOf('#');
            var comment = hash >= 0 ? " " + line[hash..] : string.Empty;
            var parts = (hash >= 0 ? line[..hash] : line).Split([' ', '\t'], StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
            {
                return (null, [], comment);
            }
            return (parts[0], parts[1..], comment);
        }
    }
}
