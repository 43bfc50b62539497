/*
 * Exports a chart as an image. Each export serializes the held chart into a new Chart, gives it a
 * white background, sizes it from the track bar and drops its legends if the box is unchecked.
 * Copy puts an EMF of it on the clipboard and closes the form on success. Save writes it as PNG or
 * EMF, chosen by the dialog's filter. The track bar value drives both the export scale and the
 * description label.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
// Ignore Spelling: Ctl Metafile aspx

namespace Com.Norritor.Cake.CakeApp.UI.Forms
{
    public partial class PropertiesChartExportForm : Form
    {
        /// <summary>
        /// Size at scale 1.0; the exported size is ExportScale times these.
        /// </summary>
        private const int BaseChartWidth = 600;
        private const int BaseChartHeight = 400;

        public PropertiesChartExportForm(Chart chart)
        {
            InitializeComponent();
            Chart = chart;
        }

        private Chart Chart {
            get;
            set;
        }

        private double ExportScale {
            get {
                // Each step multiplies both sides by √2, so the area doubles: value 0 gives 0.5
                // (300×200), value 1 gives about 0.707 (424×283), value 2 gives 1.0 (600×400),
                // value 4 gives 2.0 (1200×800).
                return 0.5 * Math.Pow(Math.Sqrt(2), imageSizeTrackBar.Value);
            }
        }

        private void CopyChartButton_Click(object sender, EventArgs e)
        {
            using (MemoryStream stream = new()) {
                Chart copiedChart = CopyAndFormatChart();
                copiedChart.SaveImage(stream, ChartImageFormat.Emf);
                // Rewound so the Metafile reads the EMF from its start.
                stream.Position = 0;
                Metafile metafile = new(stream);

                bool copied = CakeApp.Utilities.ClipboardMethods.PutEnhMetafileOnClipboard(Handle, metafile);

                metafile.Dispose();
                copiedChart.Dispose();

                // The form stays open after a failed copy, so the user can retry or save instead.
                if (copied) {
                    Close();
                } else {

                    TaskDialogPage taskDialog = new() {
                        Text = "Couldn't copy image to clipboard!",
                        Caption = "Copy Unsuccessful",
                        Icon = TaskDialogIcon.Warning,
                    };
                    taskDialog.Buttons.Add(TaskDialogButton.OK);
                    _ = TaskDialog.ShowDialog(taskDialog, TaskDialogStartupLocation.CenterOwner);
                }
            }
        }

        private void SaveChartButton_Click(object sender, EventArgs e)
        {
            DialogResult result = saveChartDialog.ShowDialog(this);

            if (result == DialogResult.OK) {
                Chart copiedChart = CopyAndFormatChart();

                // FilterIndex is 1-based and follows the filter's order: PNG, then EMF.
                switch (saveChartDialog.FilterIndex) {
                    case 1: // PNG
                        copiedChart.SaveImage(saveChartDialog.FileName, ChartImageFormat.Png);
                        break;
                    case 2: // EMF
                        copiedChart.SaveImage(saveChartDialog.FileName, ChartImageFormat.Emf);
                        break;
                    default:
                        throw new InvalidOperationException("Expected only 2 options for save format (PNG and EMF).");
                }

                copiedChart.Dispose();
            }
        }

        private Chart CopyAndFormatChart()
        {
            MemoryStream stream = new();
            // Round-tripping through the serializer yields a separate Chart, so the size,
            // background and legend changes below never touch the chart shown elsewhere.
            Chart.Serializer.Save(stream);

            // The stream is rewound to position 0 right after Save so Load reads it from the start.
            stream.Position = 0;
            Chart outputChart = new();
            outputChart.Serializer.Load(stream);
            stream.Dispose();

            outputChart.BackColor = Color.White;

            int width = Convert.ToInt32(ExportScale * BaseChartWidth);
            int height = Convert.ToInt32(ExportScale * BaseChartHeight);

            outputChart.Size = new Size(width, height);

            if (!legendCheckBox.Checked) {
                outputChart.Legends.Clear();
            }

            return outputChart;
        }

        private void UpdateSizeLabel(object sender, EventArgs e)
        {
            // Covers the track bar's full range of 0 to 4. This also runs on Load, so the label is
            // filled before the first move.
            switch (imageSizeTrackBar.Value) {
                case 0: sizeDescriptionLabel.Text = "XS: Best for small table cells"; break;
                case 1: sizeDescriptionLabel.Text = "S: Good for A4/Letter (portrait)"; break;
                case 2: sizeDescriptionLabel.Text = "M: Good for A4/Letter (portrait)"; break;
                case 3: sizeDescriptionLabel.Text = "L: Best for presentations"; break;
                case 4: sizeDescriptionLabel.Text = "XL: Best for large displays"; break;
            }
        }
    }
}
