/*
 * Relays a FitRunner's lifecycle events onto the thread of a Windows Forms control and turns them
 * into property-change notifications for bindable status properties. Each runner event is caught
 * by a Runner_ handler. That handler calls ThreadSyncControl.Invoke with a matching ...Sync
 * method, which notifies the affected properties and then re-raises the event to this class's own
 * subscribers, so both bindings and listeners run on the control's thread. The bindable properties
 * keep no state of their own and read the runner afresh on every get.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Com.Norritor.Cake.CakeApp.Execution;

namespace Com.Norritor.Cake.CakeApp.DataBinding;

[SuppressMessage("Style", "IDE0005:Using directive is unnecessary.", Justification = "These classes aren't referenced anywhere but in the WPF UI")]
public class FitRunnerBindings : BaseBindings
{
    /// <summary>
    /// Properties whose values depend on Runner.Running; they are notified together when a fit
    /// starts or completes.
    /// </summary>
    private readonly string[] runningProperties = new string[] { "Running", "NotRunning", "CurrentFitText" };
    /// <summary>
    /// Properties read from the runner's last progress values; they are notified together on each
    /// FitProgress event.
    /// </summary>
    private readonly string[] fitStatusProperties = new string[] { "OlsStatus", "AdvancedModelStatus", "StatusVisible" };

    public event EventHandler? FitStarted;
    public event EventHandler? FitCompleted;
    public event FitRunnerStepEventHandler? FitStepStarted;
    public event FitRunnerStepEventHandler? FitStepComplete;

    /// <summary>
    /// Subscriptions are made here, so Invoke on threadSync needs the control's handle to exist
    /// whenever the runner raises events.
    /// </summary>
    public FitRunnerBindings(FitRunner runner, Control threadSync)
    {
        Runner = runner;
        ThreadSyncControl = threadSync;
        runner.FitComplete += Runner_FitComplete;
        runner.FitStarted += Runner_FitStarted;
        runner.FitStepStarted += Runner_FitStepStarted;
        runner.FitStepComplete += Runner_FitStepComplete;
        runner.FitProgress += Runner_FitProgress;
    }

    private void Runner_FitStarted(object? sender, EventArgs e)
    {
        try
        {
            // Control.Invoke blocks the runner's thread until FitStartedSync has run on the
            // control's thread. Any exception from the call, including one rethrown from a
            // subscriber, is discarded here and never reaches the runner.
            ThreadSyncControl.Invoke(new EventHandler(FitStartedSync), sender, e);
        }
        catch (Exception)
        {
        }
    }

    private void Runner_FitComplete(object? sender, EventArgs e)
    {
        try
        {
            ThreadSyncControl.Invoke(new EventHandler(FitCompletedSync), sender, e);
        }
        catch (Exception)
        {
        }
    }

    private void Runner_FitStepComplete(FitRunner source, FitStepIdentifier step)
    {
        try
        {
            ThreadSyncControl.Invoke(new FitRunnerStepEventHandler(FitStepCompleteSync), source, step);
        }
        catch (Exception)
        {
        }
    }

    private void Runner_FitStepStarted(FitRunner source, FitStepIdentifier step)
    {
        try
        {
            ThreadSyncControl.Invoke(new FitRunnerStepEventHandler(FitStepStartedSync), source, step);
        }
        catch (Exception)
        {
        }
    }

    private void Runner_FitProgress(object? sender, EventArgs e)
    {
        try
        {
            ThreadSyncControl.Invoke(new EventHandler(FitProgressSync), sender, e);
        }
        catch (Exception)
        {
        }
    }

    private void FitStartedSync(object? sender, EventArgs e)
    {
        NotifyMultiple(runningProperties);
        FitStarted?.Invoke(sender, e);
    }

    private void FitCompletedSync(object? sender, EventArgs e)
    {
        NotifyMultiple(runningProperties);
        FitCompleted?.Invoke(sender, e);
    }

    private void FitStepCompleteSync(FitRunner source, FitStepIdentifier step)
    {
        // Only PercentComplete is refreshed when a step ends; CurrentFitText is refreshed when the
        // next step starts or the fit ends.
        NotifyPropertyChanged("PercentComplete");
        FitStepComplete?.Invoke(source, step);
    }

    private void FitStepStartedSync(FitRunner source, FitStepIdentifier step)
    {
        NotifyPropertyChanged("CurrentFitText");
        FitStepStarted?.Invoke(source, step);
    }

    /// <summary>
    /// No public event is re-raised here; progress reaches the UI only through the status property
    /// notifications.
    /// </summary>
    private void FitProgressSync(object? sender, EventArgs e)
    {
        NotifyMultiple(fitStatusProperties);
    }

    public Control ThreadSyncControl { get; }

    public FitRunner Runner { get; }

    public bool Running => Runner.Running;

    public bool NotRunning => !Runner.Running;

    /// <summary>
    /// OverallProgress is scaled and then truncated by the cast, e.g. 0.456 gives 45.6 and then 45.
    /// </summary>
    public int PercentComplete => (int)(100f * Runner.OverallProgress);

    public string FitProgressText
    {
        get
        {
            if (!Runner.Running)
            {
                return string.Empty;
            }
            return $"Fitting... ({Runner.NumberOfSequencesCompleted}/{Runner.NumberOfSequencesBeingRun} complete)";
        }
    }

    public string CurrentFitText
    {
        get
        {
            if (!Runner.Running)
            {
                return "Not fitting";
            }
            // Checked before building the step text so that Name() is never called on a null step.
            if (Runner.CurrentSequence.CurrentStep == null)
            {
                return "Starting new sequence";
            }
            return "Fitting " + Runner.CurrentSequenceId.GetName(Runner.Model, Runner.Options) + ", step " + Runner.CurrentSequence.CurrentStep.Name();
        }
    }

    public string OlsStatus
    {
        get
        {
            // A NaN last value means no OLS value is available, which gives an empty string.
            double lastProgressValue = Runner.GetLastProgressValue("OLS");
            if (double.IsNaN(lastProgressValue))
            {
                return string.Empty;
            }
            return "Fit Cost: " + lastProgressValue.ToString();
        }
    }

    public string AdvancedModelStatus
    {
        get
        {
            // IRLS takes precedence: the MCMC count is shown only when there is no IRLS value.
            double lastProgressValue = Runner.GetLastProgressValue("IRLS");
            if (!double.IsNaN(lastProgressValue))
            {
                return "IRLS Error variance change: " + lastProgressValue.ToString();
            }
            lastProgressValue = Runner.GetLastProgressValue("MCMC");
            if (!double.IsNaN(lastProgressValue))
            {
                return "MCMC Models tested: " + lastProgressValue.ToString();
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// True only when the OLS, IRLS and MCMC values are all present; if any one of them is NaN, the
    /// status is hidden.
    /// </summary>
    public bool StatusVisible => !double.IsNaN(Runner.GetLastProgressValue("IRLS")) && !double.IsNaN(Runner.GetLastProgressValue("OLS")) && !double.IsNaN(Runner.GetLastProgressValue("MCMC"));
}
