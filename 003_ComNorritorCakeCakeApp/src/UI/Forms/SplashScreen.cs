/*
 * Shows the application's branded start-up screen and reuses the same form as an About dialog.
 * ShowSplashScreen runs the form on its own STA thread, and CloseStartUpSplashScreen later closes
 * it by marshalling Close onto that thread. Each constructor call starts a background task that
 * holds a shared static lock for the minimum display time, and CloseStartUpSplashScreen takes the
 * same lock before closing. ShowAbout builds a fresh instance with the close button visible and
 * shows it modally.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Com.Norritor.Cake.CakeApp.UI.Forms;

public class SplashScreen : Form
{
    /// <summary>
    /// Milliseconds for which the constructor's background task holds StartupLockObject.
    /// </summary>
    private const int MinimumSplashScreenDisplayTime = 2000;

    //Multithreading lock object
    private static readonly object StartupLockObject = new();

    /// <summary>
    /// Holds the most recently built instance; ShowAbout overwrites it as well as ShowSplashScreen.
    /// </summary>
    private static SplashScreen singletonSplashScreen;
    private IContainer components;
    private Button closeButton;
    private PictureBox pictureBoxBrand;
    private LinkLabel copyrightStatement;
    private Label buildNumber;
    private Label labelCredits;
    private Label labelSubTitle;
    private Label labelTitle;
    private Label labelMemorial;
    private Label lblR;
    private Label versionLabel;
    private TableLayoutPanel tableLayoutPanelCenter;
    private TableLayoutPanel tableLayoutPanelCredits;
    private TableLayoutPanel tableLayoutPanelVersions;
    private TableLayoutPanel tableLayoutPanelOuter;
    private TableLayoutPanel tableLayoutPanelTop;
    private TableLayoutPanel tableLayoutPanelBottom;

    private SplashScreen()
    {
        InitializeComponent();

        versionLabel.Text = "Version " + VersionInfo.CakeVersion;
        // A null BuildDate produces the "Internal development build" wording instead of a date.
        var builtOnText = VersionInfo.BuildDate != null ? "Built on " + VersionInfo.BuildDate : "Internal development build";
        buildNumber.Text = "CAKE Build " + VersionInfo.BuildVersion + Environment.NewLine + builtOnText;

        tableLayoutPanelOuter.BorderStyle = BorderStyle.FixedSingle;
        Icon = Program.Icon;

        ShowInTaskbar = false;
        UseWaitCursor = false;

        BringToFront();

        //start minimum startup time after initialization of the splash screen
        Task.Factory.StartNew(() =>
        {
            //Lock the thread until the splash screen has been running for the minimum display time.
            lock(StartupLockObject)
            {
                // While this sleep holds the lock, CloseStartUpSplashScreen blocks. For example, a
                // close requested 500 ms after construction waits roughly another 1500 ms.
                Thread.Sleep(MinimumSplashScreenDisplayTime);
            }
        });
    }

    /// <summary>
    /// Shows the start-up splash screen on a UI thread of its own, so it keeps painting while the
    /// main thread builds the main form and starts R. Returns once the screen's handle exists, so
    /// callers can Invoke on it (CloseStartUpSplashScreen, critical errors).
    /// </summary>
    public static Form ShowSplashScreen()
    {
        using var handleCreated = new ManualResetEventSlim();
        // The form is created inside the thread, so its handle and message loop belong to that
        // thread rather than to the caller.
        var thread = new Thread(() =>
        {
            singletonSplashScreen = new SplashScreen();
            singletonSplashScreen.HandleCreated += (_, _) => handleCreated.Set();
            Application.Run(singletonSplashScreen);
        })
        {
            // As a background thread, it does not keep the process alive if the main thread exits
            // while the splash screen is open.
            IsBackground = true,
            Name = "Splash screen",
        };
        // Windows Forms needs a single-threaded apartment for its message loop.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        // Blocks until the handle exists, so the returned form can accept Invoke calls straight
        // away.
        handleCreated.Wait();
        return singletonSplashScreen;
    }

    public static void ShowAbout(IWin32Window parent)
    {
        singletonSplashScreen = new SplashScreen();
        // The close button's DialogResult of Cancel ends the ShowDialog call below.
        singletonSplashScreen.closeButton.Visible = true;

        singletonSplashScreen.ShowInTaskbar = false;
        singletonSplashScreen.UseWaitCursor = false;
        singletonSplashScreen.ShowDialog(parent);
    }

    public static void CloseStartUpSplashScreen()
    {
        lock(StartupLockObject)
        {
            // The call goes through Invoke because the form lives on the splash thread, not the
            // caller's thread.
            singletonSplashScreen.Invoke(singletonSplashScreen.Close);
        }
    }

    /// <summary>
    /// Open the license file using the default application for RTF files.
    /// </summary>
    /// <param name="sender">Sender of this event</param>
    /// <param name="e">Link clicked event arguments</param>
    private void CopyrightStatement_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        try
        {
            // UseShellExecute lets the shell open the file with its associated program. The
            // relative name depends on the current directory.
            var process = new System.Diagnostics.Process
            {
                StartInfo = new System.Diagnostics.ProcessStartInfo("Licence.rtf") { UseShellExecute = true },
            };

            process.Start();
        }
        catch(Exception)
        {
            // Any failure to start the process, such as a missing file, ends up here.
            Program.DisplayCriticalError("The licence agreement could not be found. Please refer to the original installation or the CAKE website for the full terms.");
        }
    }

    private void CloseButton_MouseEnter(object sender, EventArgs e)
    {
        closeButton.ForeColor = Color.White;
    }

    private void CloseButton_MouseLeave(object sender, EventArgs e)
    {
        closeButton.ForeColor = DefaultForeColor;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if(disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(SplashScreen));
        closeButton = new Button();
        tableLayoutPanelOuter = new TableLayoutPanel();
        tableLayoutPanelTop = new TableLayoutPanel();
        labelTitle = new Label();
        labelSubTitle = new Label();
        versionLabel = new Label();
        tableLayoutPanelCenter = new TableLayoutPanel();
        pictureBoxBrand = new PictureBox();
        copyrightStatement = new LinkLabel();
        tableLayoutPanelBottom = new TableLayoutPanel();
        tableLayoutPanelCredits = new TableLayoutPanel();
        labelCredits = new Label();
        labelMemorial = new Label();
        tableLayoutPanelVersions = new TableLayoutPanel();
        lblR = new Label();
        buildNumber = new Label();
        tableLayoutPanelOuter.SuspendLayout();
        tableLayoutPanelTop.SuspendLayout();
        tableLayoutPanelCenter.SuspendLayout();
        ((ISupportInitialize)pictureBoxBrand).BeginInit();
        tableLayoutPanelBottom.SuspendLayout();
        tableLayoutPanelCredits.SuspendLayout();
        tableLayoutPanelVersions.SuspendLayout();
        SuspendLayout();
        // 
        // closeButton
        // 
        closeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        closeButton.DialogResult = DialogResult.Cancel;
        closeButton.FlatAppearance.BorderSize = 0;
        closeButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(232, 34, 34);
        closeButton.FlatStyle = FlatStyle.Flat;
        closeButton.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        closeButton.Location = new Point(533, 0);
        closeButton.Margin = new Padding(3, 0, 0, 3);
        closeButton.MinimumSize = new Size(54, 42);
        closeButton.Name = "closeButton";
        closeButton.Size = new Size(54, 42);
        closeButton.TabIndex = 19;
        closeButton.Text = "\x202F✕";
        closeButton.UseVisualStyleBackColor = true;
        closeButton.UseWaitCursor = true;
        closeButton.Visible = false;
        closeButton.MouseEnter += CloseButton_MouseEnter;
        closeButton.MouseLeave += CloseButton_MouseLeave;
        // 
        // tableLayoutPanelOuter
        // 
        tableLayoutPanelOuter.BackColor = Color.White;
        tableLayoutPanelOuter.ColumnCount = 1;
        tableLayoutPanelOuter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanelOuter.Controls.Add(tableLayoutPanelTop, 0, 0);
        tableLayoutPanelOuter.Controls.Add(labelSubTitle, 0, 1);
        tableLayoutPanelOuter.Controls.Add(versionLabel, 0, 2);
        tableLayoutPanelOuter.Controls.Add(tableLayoutPanelCenter, 0, 3);
        tableLayoutPanelOuter.Controls.Add(tableLayoutPanelBottom, 0, 4);
        tableLayoutPanelOuter.Dock = DockStyle.Fill;
        tableLayoutPanelOuter.Location = new Point(0, 0);
        tableLayoutPanelOuter.Name = "tableLayoutPanelOuter";
        tableLayoutPanelOuter.RowCount = 5;
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 65F));
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 105F));
        tableLayoutPanelOuter.Size = new Size(593, 320);
        tableLayoutPanelOuter.TabIndex = 21;
        tableLayoutPanelOuter.UseWaitCursor = true;
        // 
        // tableLayoutPanelTop
        // 
        tableLayoutPanelTop.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tableLayoutPanelTop.ColumnCount = 2;
        tableLayoutPanelTop.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanelTop.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelTop.Controls.Add(labelTitle, 0, 0);
        tableLayoutPanelTop.Controls.Add(closeButton, 1, 0);
        tableLayoutPanelTop.Location = new Point(3, 3);
        tableLayoutPanelTop.Name = "tableLayoutPanelTop";
        tableLayoutPanelTop.RowCount = 1;
        tableLayoutPanelTop.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanelTop.Size = new Size(587, 59);
        tableLayoutPanelTop.TabIndex = 17;
        tableLayoutPanelTop.UseWaitCursor = true;
        // 
        // labelTitle
        // 
        labelTitle.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        labelTitle.AutoSize = true;
        labelTitle.Font = new Font("Segoe UI", 36F, FontStyle.Regular, GraphicsUnit.Point, 0);
        labelTitle.ForeColor = Color.FromArgb(98, 100, 105);
        labelTitle.Location = new Point(3, 0);
        labelTitle.Name = "labelTitle";
        labelTitle.Size = new Size(524, 59);
        labelTitle.TabIndex = 5;
        labelTitle.Text = "CAKE";
        labelTitle.UseWaitCursor = true;
        // 
        // labelSubTitle
        // 
        labelSubTitle.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        labelSubTitle.AutoSize = true;
        labelSubTitle.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        labelSubTitle.ForeColor = Color.FromArgb(98, 100, 105);
        labelSubTitle.Location = new Point(3, 65);
        labelSubTitle.Name = "labelSubTitle";
        labelSubTitle.Padding = new Padding(10, 0, 0, 0);
        labelSubTitle.Size = new Size(587, 25);
        labelSubTitle.TabIndex = 6;
        labelSubTitle.Text = "Computer Assisted Kinetic Evaluation";
        labelSubTitle.UseWaitCursor = true;
        // 
        // versionLabel
        // 
        versionLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        versionLabel.AutoSize = true;
        versionLabel.ForeColor = Color.FromArgb(98, 100, 105);
        versionLabel.Location = new Point(3, 90);
        versionLabel.Name = "versionLabel";
        versionLabel.Padding = new Padding(14, 5, 0, 0);
        versionLabel.Size = new Size(587, 20);
        versionLabel.TabIndex = 12;
        versionLabel.Text = "Version X.Y (Description)";
        versionLabel.UseWaitCursor = true;
        // 
        // tableLayoutPanelCenter
        // 
        tableLayoutPanelCenter.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tableLayoutPanelCenter.ColumnCount = 2;
        tableLayoutPanelCenter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
        tableLayoutPanelCenter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
        tableLayoutPanelCenter.Controls.Add(pictureBoxBrand, 0, 0);
        tableLayoutPanelCenter.Controls.Add(copyrightStatement, 1, 0);
        tableLayoutPanelCenter.Location = new Point(3, 113);
        tableLayoutPanelCenter.Name = "tableLayoutPanelCenter";
        tableLayoutPanelCenter.Padding = new Padding(3, 0, 3, 0);
        tableLayoutPanelCenter.RowCount = 1;
        tableLayoutPanelCenter.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanelCenter.Size = new Size(587, 99);
        tableLayoutPanelCenter.TabIndex = 17;
        tableLayoutPanelCenter.UseWaitCursor = true;
        // 
        // pictureBoxBrand
        // 
        pictureBoxBrand.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        pictureBoxBrand.Image = (Image)resources.GetObject("pictureBoxBrand.Image");
        pictureBoxBrand.InitialImage = null;
        pictureBoxBrand.Location = new Point(6, 3);
        pictureBoxBrand.Name = "pictureBoxBrand";
        pictureBoxBrand.Padding = new Padding(5);
        pictureBoxBrand.Size = new Size(284, 93);
        pictureBoxBrand.SizeMode = PictureBoxSizeMode.Zoom;
        pictureBoxBrand.TabIndex = 8;
        pictureBoxBrand.TabStop = false;
        pictureBoxBrand.UseWaitCursor = true;
        // 
        // copyrightStatement
        // 
        copyrightStatement.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        copyrightStatement.ForeColor = Color.FromArgb(98, 100, 105);
        copyrightStatement.LinkArea = new LinkArea(183, 11);
        copyrightStatement.Location = new Point(296, 0);
        copyrightStatement.Name = "copyrightStatement";
        copyrightStatement.Padding = new Padding(2, 2, 10, 2);
        copyrightStatement.Size = new Size(285, 99);
        copyrightStatement.TabIndex = 15;
        copyrightStatement.TabStop = true;
        copyrightStatement.Text = "Copyright © 2011-2026 Norritor Limited.\r\n\r\nPlease note that this product is made available for download, installation, use, and distribution under the CAKE application licence terms in Licence.rtf.";
        copyrightStatement.TextAlign = ContentAlignment.MiddleRight;
        copyrightStatement.UseCompatibleTextRendering = true;
        copyrightStatement.UseWaitCursor = true;
        copyrightStatement.LinkClicked += CopyrightStatement_LinkClicked;
        // 
        // tableLayoutPanelBottom
        // 
        tableLayoutPanelBottom.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tableLayoutPanelBottom.ColumnCount = 2;
        tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelBottom.Controls.Add(tableLayoutPanelCredits, 0, 0);
        tableLayoutPanelBottom.Controls.Add(tableLayoutPanelVersions, 1, 0);
        tableLayoutPanelBottom.Location = new Point(3, 218);
        tableLayoutPanelBottom.Name = "tableLayoutPanelBottom";
        tableLayoutPanelBottom.RowCount = 1;
        tableLayoutPanelBottom.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanelBottom.Size = new Size(587, 99);
        tableLayoutPanelBottom.TabIndex = 22;
        tableLayoutPanelBottom.UseWaitCursor = true;
        // 
        // tableLayoutPanelCredits
        // 
        tableLayoutPanelCredits.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tableLayoutPanelCredits.ColumnCount = 1;
        tableLayoutPanelCredits.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanelCredits.Controls.Add(labelCredits, 0, 0);
        tableLayoutPanelCredits.Controls.Add(labelMemorial, 0, 1);
        tableLayoutPanelCredits.Location = new Point(3, 3);
        tableLayoutPanelCredits.Name = "tableLayoutPanelCredits";
        tableLayoutPanelCredits.RowCount = 2;
        tableLayoutPanelCredits.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanelCredits.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
        tableLayoutPanelCredits.Size = new Size(431, 93);
        tableLayoutPanelCredits.TabIndex = 23;
        tableLayoutPanelCredits.UseWaitCursor = true;
        // 
        // labelCredits
        // 
        labelCredits.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        labelCredits.ForeColor = Color.FromArgb(98, 100, 105);
        labelCredits.Location = new Point(3, 0);
        labelCredits.Name = "labelCredits";
        labelCredits.Padding = new Padding(10, 6, 0, 3);
        labelCredits.Size = new Size(425, 69);
        labelCredits.TabIndex = 13;
        labelCredits.Text = resources.GetString("labelCredits.Text");
        labelCredits.UseWaitCursor = true;
        // 
        // labelMemorial
        // 
        labelMemorial.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        labelMemorial.BackColor = Color.White;
        labelMemorial.Font = new Font("Segoe UI", 8.25F, FontStyle.Italic);
        labelMemorial.ForeColor = Color.DimGray;
        labelMemorial.Location = new Point(3, 69);
        labelMemorial.Name = "labelMemorial";
        labelMemorial.Padding = new Padding(10, 3, 0, 3);
        labelMemorial.Size = new Size(425, 24);
        labelMemorial.TabIndex = 21;
        labelMemorial.Text = "In Memorium, Jordan Sample, 23rd February 1984 – 14th June 2024";
        labelMemorial.UseWaitCursor = true;
        // 
        // tableLayoutPanelVersions
        // 
        tableLayoutPanelVersions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tableLayoutPanelVersions.ColumnCount = 1;
        tableLayoutPanelVersions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanelVersions.Controls.Add(lblR, 0, 0);
        tableLayoutPanelVersions.Controls.Add(buildNumber, 0, 1);
        tableLayoutPanelVersions.Location = new Point(440, 3);
        tableLayoutPanelVersions.MinimumSize = new Size(140, 0);
        tableLayoutPanelVersions.Name = "tableLayoutPanelVersions";
        tableLayoutPanelVersions.RowCount = 2;
        tableLayoutPanelVersions.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanelVersions.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
        tableLayoutPanelVersions.Size = new Size(144, 93);
        tableLayoutPanelVersions.TabIndex = 22;
        tableLayoutPanelVersions.UseWaitCursor = true;
        // 
        // lblR
        // 
        lblR.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        lblR.Font = new Font("Segoe UI", 6.5F);
        lblR.ForeColor = Color.FromArgb(98, 100, 105);
        lblR.Location = new Point(3, 0);
        lblR.Name = "lblR";
        lblR.Padding = new Padding(0, 3, 10, 0);
        lblR.Size = new Size(138, 63);
        lblR.TabIndex = 16;
        lblR.Text = " R used for statistical modelling";
        lblR.TextAlign = ContentAlignment.BottomRight;
        lblR.UseWaitCursor = true;
        // 
        // buildNumber
        // 
        buildNumber.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        buildNumber.Font = new Font("Segoe UI", 6.5F, FontStyle.Regular, GraphicsUnit.Point, 0);
        buildNumber.ForeColor = Color.FromArgb(98, 100, 105);
        buildNumber.Location = new Point(3, 63);
        buildNumber.Name = "buildNumber";
        buildNumber.Padding = new Padding(0, 0, 10, 3);
        buildNumber.Size = new Size(138, 30);
        buildNumber.TabIndex = 10;
        buildNumber.Text = "CAKE Build x.x.bbbb\r\nBuilt on xxx";
        buildNumber.TextAlign = ContentAlignment.MiddleRight;
        buildNumber.UseWaitCursor = true;
        // 
        // SplashScreen
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(593, 320);
        Controls.Add(tableLayoutPanelOuter);
        Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
        FormBorderStyle = FormBorderStyle.None;
        Name = "SplashScreen";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "CAKE (Starting ...)";
        UseWaitCursor = true;
        tableLayoutPanelOuter.ResumeLayout(false);
        tableLayoutPanelOuter.PerformLayout();
        tableLayoutPanelTop.ResumeLayout(false);
        tableLayoutPanelTop.PerformLayout();
        tableLayoutPanelCenter.ResumeLayout(false);
        ((ISupportInitialize)pictureBoxBrand).EndInit();
        tableLayoutPanelBottom.ResumeLayout(false);
        tableLayoutPanelCredits.ResumeLayout(false);
        tableLayoutPanelVersions.ResumeLayout(false);
        ResumeLayout(false);
    }
}
