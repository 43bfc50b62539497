/*
 * Keeps the user's settings as key=value lines in an ini file under the local application data
 * folder. Load fills the four properties from whichever known keys it finds and leaves the others
 * as they were. Save writes every property back in a fixed form, so a load followed by a save can
 * change some values: a NotSet paper size comes back as A4, and a NotSet mode is dropped.
 */
using System.Collections.Generic;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Model.Reports;
using Environment = System.Environment;

namespace Com.Norritor.Cake.CakeApp.UI;

using System;
using System.IO;

internal class ApplicationConfiguration
{
	private const string PreferredPaperSizeConfigKey = "PreferredPaperSize";
	private const string PreferA4PaperValue = "A4";
	private const string PreferUsLetterPaperValue = "USLetter";
	private const string UseInternationalFormatConfigKey = "UseInternationalFormat";
	private const string UseInternationalFormatYes = "Yes";
	private const string UseInternationalFormatNo = "No";
	private const string ApplicationModeConfigKey = "ApplicationMode";
	private const string ApplicationModeFocus = "FOCUS";
	private const string ApplicationModeEpa = "EPA";
	private const string ApplicationModeFocusEpa = "Focus + EPA";
	private const string ApplicationModeBoth = "Both"; // ApplicationModeBoth may be specified in old SharedConfigurations.ini files
	private const string ApplicationModeIcama = "ICAMA";

	private const string SecurityClassifierKey = "SecurityClassifier";

	public const string DefaultSecurityClassifier = "Internal use only";

	public static IReadOnlyList<string> DefinedSecurityClassifiers { get; } = new[]
	{
		"Public",
		"Internal Use Only",
		"Confidential",
		"Restricted",
		"Secret",
	};

	/// <summary>
	/// Built again on each access from LocalApplicationData; the Norritor/CAKE folders may not
	/// exist until Save creates them.
	/// </summary>
	public static string FileName => $@"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}/Norritor/CAKE/ApplicationConfiguration.ini";

	public PreferredPaperSize PreferredPaperSize { get; set; }

	public bool UseInternationalFormat { get; set; }

	public KineticsGuidelines ApplicationMode { get; set; }

	public string SecurityClassifier { get; set; }

	/// <summary>
	/// Returns false and changes nothing when the file is absent, otherwise true after reading
	/// every line. Each line is split on '=', lines without '=' are skipped, and only the text
	/// between the first and second '=' is used as the value. Keys and values are compared
	/// case-sensitively, and a key that appears twice keeps its last value.
	/// </summary>
	public bool Load()
	{
		if (File.Exists(FileName))
		{
			using (StreamReader reader = new StreamReader(FileName))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					string[] lineParts = line.Split('=');

					if (lineParts.Length >= 2)
					{
						if (lineParts[0].Equals(PreferredPaperSizeConfigKey))
						{
							if (lineParts[1].Equals(PreferA4PaperValue))
							{
								this.PreferredPaperSize = PreferredPaperSize.A4;
							}
							else if (lineParts[1].Equals(PreferUsLetterPaperValue))
							{
								this.PreferredPaperSize = PreferredPaperSize.USLetter;
							}
							else
							{
								// An unrecognised value resets the size to NotSet rather than
								// keeping the earlier one.
								this.PreferredPaperSize = PreferredPaperSize.NotSet;
							}
						}

						if (lineParts[0].Equals(UseInternationalFormatConfigKey))
						{
							if (lineParts[1].Equals(UseInternationalFormatYes))
							{
								this.UseInternationalFormat = true;
							}
							else
							{
								// Any value other than exactly "Yes", including "yes", reads as
								// false.
								this.UseInternationalFormat = false;
							}
						}

						if (lineParts[0].Equals(ApplicationModeConfigKey))
						{
							if (lineParts[1].Equals(ApplicationModeFocus))
							{
								this.ApplicationMode = KineticsGuidelines.Focus;
							}
							else if (lineParts[1].Equals(ApplicationModeEpa))
							{
								this.ApplicationMode = KineticsGuidelines.Epa;
							}
							else if (lineParts[1].Equals(ApplicationModeFocusEpa) || lineParts[1].Equals(ApplicationModeBoth))
							{
								this.ApplicationMode = KineticsGuidelines.FocusEpa;
							}
							else if (lineParts[1].Equals(ApplicationModeIcama))
							{
								this.ApplicationMode = KineticsGuidelines.Icama;
							}
							else
							{
								this.ApplicationMode = KineticsGuidelines.NotSet;
							}
						}

						if (lineParts[0].Equals(SecurityClassifierKey))
						{
							// Stored as written, without checking it against
							// DefinedSecurityClassifiers.
							this.SecurityClassifier = lineParts[1];
						}
					}
				}
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Replaces the whole file. The folder is created first so that the first save also works.
	/// </summary>
	public void Save()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(FileName));
		using (StreamWriter writer = new StreamWriter(FileName))
		{
			// Both NotSet and A4 are written as A4, so a reload gives A4 rather than NotSet.
			writer.WriteLine(PreferredPaperSizeConfigKey + '=' + (this.PreferredPaperSize == PreferredPaperSize.USLetter ? PreferUsLetterPaperValue : PreferA4PaperValue));
			writer.WriteLine(UseInternationalFormatConfigKey + '=' + (this.UseInternationalFormat ? UseInternationalFormatYes : UseInternationalFormatNo));

			string applicationModeValue = this.ApplicationMode switch
			{
				KineticsGuidelines.Epa => ApplicationModeEpa,
				KineticsGuidelines.Focus => ApplicationModeFocus,
				KineticsGuidelines.FocusEpa => ApplicationModeFocusEpa,
				KineticsGuidelines.Icama => ApplicationModeIcama,
				_ => null
			};

			// Modes with no text form, such as NotSet, write no line, so the next Load leaves
			// ApplicationMode at its current value.
			if (applicationModeValue != null)
			{
				writer.WriteLine(ApplicationModeConfigKey + '=' + applicationModeValue);
			}

			// Written even when null, as the key with nothing after '='.
			writer.WriteLine(SecurityClassifierKey + '=' + this.SecurityClassifier);
		}
	}
}
