/*
 * Abstraction that returns a Stream for a given file name.
 */
using System.IO;

namespace BIKLite
{
    public interface IPlatformStreamLoader
    {
        Stream GetStreamForFile(string filename);
    }
}
