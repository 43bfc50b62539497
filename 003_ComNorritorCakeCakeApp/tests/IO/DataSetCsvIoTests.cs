/*
 * Tests CSV import and export of one data set through a temporary file. The file's name is unique
 * to each test instance, and Dispose deletes it. Import writes the given text to that file and
 * reads it into a fresh DataModel, which yields either a data set or a message.
 */
using System.Windows.Forms;
using Com.Norritor.Cake.CakeApp.IO;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Utilities;

namespace Com.Norritor.Cake.CakeApp.Tests.IO;

public class DataSetCsvIoTests : IDisposable
{
  private readonly string path = Path.Combine(Path.GetTempPath(), $"soil-{Guid.NewGuid():N}.csv");

  public void Dispose() => File.Delete(path);

  private (DataSet dataSet, CsvImportMessage message) Import(string text)
  {
    File.WriteAllText(path, text);
    return DataSetCsvIo.ReadFromCsv(new DataModel(), path);
  }

  [Fact]
  public void CsvWithHeaderImportsAndExportsBack()
  {
    var (dataSet, message) = Import("time,P,A1\n0,100,\n7,61.5,20\n");

    Assert.Null(message);
    Assert.Equal(Path.GetFileNameWithoutExtension(path), dataSet.Name);
    Assert.Equal([0.0, 7.0], dataSet.Data.Select(o => o.Time));
    // The header P is read as the Parent compartment. The empty A1 cell on the first row leaves no
    // entry at all rather than a value.
    Assert.Equal(61.5, dataSet.Data[1].Concentrations["Parent"]);
    Assert.False(dataSet.Data[0].Concentrations.ContainsKey("A1"));

    DataSetCsvIo.SaveToCsv(dataSet, path, ";", ["Parent", "A1"]);
    Assert.Equal(["Time;Parent;A1", "0;100;", "7;61.5;20"], File.ReadAllLines(path));
  }

  [Fact]
  public void CsvWithoutHeaderImportsUnderDefaultHeadersWhenAccepted()
  {
    // The missing-header prompt is answered Yes as soon as it shows.
    using var timer = new Timer { Interval = 100 };
    // A WinForms timer ticks on the UI thread, so it still fires while the modal prompt runs its
    // own message loop. Ampersands are stripped because they mark accelerator keys in button text.
    timer.Tick += (s, e) =>
    {
      var yes = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<Button>()).FirstOrDefault(b => b.Text.Replace("&", string.Empty) == "Yes");
      yes?.PerformClick();
    };
    timer.Start();

    var (dataSet, message) = Import("0\t100\t0\n14\t40\t30\n");

    Assert.Null(message);
    Assert.Equal(40, dataSet.Data[1].Concentrations["Parent"]);
    Assert.Equal(30, dataSet.Data[1].Concentrations["A1"]);
  }

  [Theory]
  [InlineData("Time,Parent,Parent\n0,1,2\n")]
  [InlineData("Time,Parent,Unknown\n0,1,2\n")]
  [InlineData("Time,Parent\n0,1\n7,1,2\n")]
  [InlineData("Time,Parent\n")]
  public void InvalidCsvIsRejectedWithAnError(string text)
  {
    var (dataSet, message) = Import(text);

    Assert.Null(dataSet);
    Assert.Equal(Severity.Error, message.Severity);
  }
}
