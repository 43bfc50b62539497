/*
 * Computes CAKE's version strings once, in the static constructor, from the executing assembly's
 * version number and its prototype and build-date attributes. It also compares file version
 * strings against the running version.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Com.Norritor.Cake.CakeApp;

/// <summary>
///   A static utility class that contains static properties for aspects of CAKE's version information.
/// </summary>
public static class VersionInfo
{
  // Version numbers use "." as the decimal separator, so they are parsed with the invariant culture.

  public const string AppName = "CAKE";

  public static string CakeVersion { get; }
  public static float NumericCakeVersion { get; }
  public static string NetVersion { get; } = RuntimeInformation.FrameworkDescription;
  public static string BuildVersion { get; }
  public static string? BuildDate { get; }

  public static string? RVersion { get; set; }

  static VersionInfo()
  {
    // Read Assembly version 
    Version version = Assembly.GetExecutingAssembly().GetName().Version!;

    // The prototype suffix is for display only; the numeric version and Verify use the part before
    // it.
    string prototypeSuffix = Assembly.GetExecutingAssembly().GetCustomAttribute<IsPrototypeAttribute>()!.IsPrototype ? " (prototype, not for regulatory use)" : string.Empty;
    string majorMinorWithoutPrototypeSuffix = $"{version.Major}.{version.Minor}";
    CakeVersion = majorMinorWithoutPrototypeSuffix + prototypeSuffix;
    NumericCakeVersion = Convert.ToSingle(majorMinorWithoutPrototypeSuffix, CultureInfo.InvariantCulture);

    BuildVersion = $"{version.Major}.{version.Minor}.{version.Build}";

    // Null when the build-date attribute failed to parse; otherwise it holds the day, the
    // abbreviated month and the four-digit year.
    BuildDate = Assembly.GetExecutingAssembly().GetCustomAttribute<BuildDateAttribute>()!.BuildDate?.ToString("d MMM yyyy", CultureInfo.InvariantCulture);
  }

  public static bool Verify(string testVersion, bool throwException, bool allowOlder)
  {
    // Text after the first space is ignored. With allowOlder, a file from version 3.1 passes under
    // 3.2 but one from 3.3 fails; without it, the versions must be equal.
    Version v1 = new(testVersion.Split(' ')[0]);
    Version v2 = new(CakeVersion.Split(' ')[0]);

    if (allowOlder ? v2 < v1 : v1 != v2)
    {
      if (throwException)
      {
        throw new InvalidOperationException("Version mismatch loading file\nExpected: " + CakeVersion + "\nFound: " + testVersion);
      }

      return false;
    }

    return true;
  }
}
