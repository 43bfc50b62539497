// Stand-in for the Cake.FileHelpers addin, which the package source does not serve.
// Only the alias the deploy tool calls is here: FileReadText reads a whole text file.
using Cake.Core;
using Cake.Core.IO;

namespace Cake.FileHelpers
{
    public static class FileHelperAliases
    {
        /// <summary>
        /// Reads all text of the file; a relative path is taken from the Cake working directory.
        /// </summary>
        public static string FileReadText(this ICakeContext context, FilePath file)
        {
            return File.ReadAllText(file.MakeAbsolute(context.Environment).FullPath);
        }
    }
}
