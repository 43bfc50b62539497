namespace Com.Norritor.Cake.CakeApp.Execution
{
    /// <summary>
    /// Receives what R prints, a line at a time, and is told when the R process has closed.
    /// </summary>
    public interface IROutputParser
    {
        void ParseText(string text);

        void ProcessClosed();
    }
}
