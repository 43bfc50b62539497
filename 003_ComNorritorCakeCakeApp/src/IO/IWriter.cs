namespace Com.Norritor.Cake.CakeApp.IO
{
    /// <summary>
    /// Writes one section of a study file, without its [name] line.
    /// </summary>
    public interface IWriter
    {
        string Write();
    }
}
