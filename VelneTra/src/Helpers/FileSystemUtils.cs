/*
 * Internal class with only an empty public constructor.
 */
namespace VelneTra.Helpers
{
    class FileSystemUtils
    {
        public FileSystemUtils()
        {
        }
    }
}
