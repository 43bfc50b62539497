using System;

namespace Com.Norritor.Cake.CakeApp.Execution
{
    /// <summary>
    /// A running R session that commands are sent to; its output goes to the current
    /// <see cref="OutputParser"/>.
    /// </summary>
    public interface IRController
    {
        bool IsRRunning { get; }

        IROutputParser OutputParser { get; set; }

        event EventHandler ProcessExited;

        void SendToR(string cmd);
    }
}
