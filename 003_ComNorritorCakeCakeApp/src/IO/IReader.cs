namespace Com.Norritor.Cake.CakeApp.IO
{
    /// <summary>
    /// Reads one section of a study file, a line at a time; Complete is called when the section
    /// ends.
    /// </summary>
    public interface IReader
    {
        void ReadLine(string line);

        void Complete();
    }
}
