/*
 * Tees console output. Each string written goes to the wrapped console writer, is appended to a
 * bounded in-memory buffer for later export, and is announced through the write events.
 */
using System;
using System.IO;
using System.Text;

namespace Com.Norritor.Cake.CakeApp.Utilities;

internal class LogWriter(TextWriter consoleWriter, int maxCharacters) : TextWriter
{
  public override Encoding Encoding => Encoding.UTF8;

  /// <remarks>Based off <see href="http://stackoverflow.com/a/534046/895304">Stack Overflow</see>.</remarks>
  private StringBuilder LogStringBuilder { get; } = new(1_000, maxCharacters);

  private TextWriter ConsoleWriter { get; } = consoleWriter;

  public event EventHandler<LogWriterEventArgs>? WriteEvent;
  public event EventHandler<LogWriterEventArgs>? WriteLineEvent;

  public override void Write(string? value)
  {
    WriteToStringBuilder(value!);
    ConsoleWriter.Write(value);
    // The event fires outside the lock, after the console write.
    WriteEvent?.Invoke(this, new LogWriterEventArgs(value!, false));
  }

  public override void WriteLine(string? value)
  {
    WriteToStringBuilder(value!);
    WriteToStringBuilder(Environment.NewLine);
    ConsoleWriter.WriteLine(value);
    WriteLineEvent?.Invoke(this, new LogWriterEventArgs(value!, true));
  }

  public string GetCurrentLogs()
  {
    // Reads share the lock with appends, so a snapshot never sees a half-trimmed buffer.
    lock (lockObject)
    {
      return LogStringBuilder.ToString();
    }
  }

  private readonly object lockObject = new();

  private void WriteToStringBuilder(string value)
  {
    lock (lockObject)
    {
      // When an append would go past the limit, the oldest text is dropped, at least a hundredth
      // of capacity. With capacity 1000, length 995 and 10 new characters, 10 characters are
      // removed.
      if ((LogStringBuilder.Length + value.Length) > LogStringBuilder.MaxCapacity)
      {
        _ = LogStringBuilder.Remove(0, Math.Max(value.Length, Convert.ToInt32(LogStringBuilder.MaxCapacity / 100)));
      }

      _ = LogStringBuilder.Append(value);
    }
  }
}

public class LogWriterEventArgs(string value, bool newLine) : EventArgs
{
  public string Value { get; } = value;
  public bool NewLine { get; } = newLine;
}
