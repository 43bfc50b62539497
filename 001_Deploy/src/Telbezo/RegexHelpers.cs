using System.Text.RegularExpressions;

namespace Telbezo.Deploy.Helper
{
    /// <summary>
    /// One naming scheme serves service folders and service names (artifact names):
    /// "&lt;Profile&gt;_&lt;Name&gt;_&lt;Version&gt;[_canary][_&lt;Suffix&gt;]", e.g. "prod_Shop.Api_1.4.2" holding the
    /// executable "Shop.Api". The display name of a service is the name part.
    /// </summary>
    public static class RegexHelpers
    {
        private static readonly Regex ArtifactRegex = new Regex(
            @"^(?<Profile>[A-Za-z0-9-]+)_(?<Name>[A-Za-z0-9.-]+)_(?<Version>\d+(?:\.\d+)*)(?<Canary>_canary)?(?:_(?<Suffix>[A-Za-z0-9.-]+))?$",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// Parses a service folder. An executable path (given as DirectoryInfo) is parsed by its
        /// folder. Nothing matching gives empty parts.
        /// </summary>
        public static (string Name, string Profile, string DisplayName, string Version, bool Canary, string Suffix) ParseDirectory(this DirectoryInfo directory)
        {
            var info = directory.Name.ParseArtifactName();
            if (string.IsNullOrEmpty(info.Profile) && directory.Parent != null)
            {
                info = directory.Parent.Name.ParseArtifactName();
            }
            return info;
        }

        public static (string Name, string Profile, string DisplayName, string Version, bool Canary, string Suffix) ParseArtifactName(this string artifactName)
        {
            var match = ArtifactRegex.Match(artifactName ?? string.Empty);
            if (!match.Success)
            {
                return (string.Empty, string.Empty, string.Empty, string.Empty, false, string.Empty);
            }
            var name = match.Groups["Name"].Value;
            return (name, match.Groups["Profile"].Value, name, match.Groups["Version"].Value, match.Groups["Canary"].Success, match.Groups["Suffix"].Value);
        }

        /// <summary>
        /// Builds the artifact name back from its parts, with an optional extra suffix.
        /// </summary>
        public static string GetName(string name, string profile, string displayName, string version, bool canary, string suffix, string extra)
        {
            if (string.IsNullOrEmpty(profile) || string.IsNullOrEmpty(displayName))
            {
                return string.Empty;
            }
            var result = $"{profile}_{displayName}_{version}";
            if (canary)
            {
                result += "_canary";
            }
            if (!string.IsNullOrEmpty(suffix))
            {
                result += "_" + suffix;
            }
            if (!string.IsNullOrEmpty(extra))
            {
                result += "_" + extra;
            }
            return result;
        }

        public static string GetName(this (string Name, string Profile, string DisplayName, string Version, bool Canary, string Suffix) info, string extra = "")
        {
            return GetName(info.Name, info.Profile, info.DisplayName, info.Version, info.Canary, info.Suffix, extra);
        }
    }
}
