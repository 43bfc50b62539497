namespace Com.Norritor.Cake.CakeApp.Utilities;

/// <summary>
/// How serious a CSV import message is; None means the check passed.
/// </summary>
public enum Severity
{
  None,
  Warning,
  Error,
}
