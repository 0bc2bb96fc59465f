/*
 * Chooses whether output goes straight to a printer or is saved to a file.
 */
#pragma warning disable 1591
namespace VelneTra.Reporting
{
    public enum PrintOutputEnum
    {
        DirectPrint,
        SaveToFile
    }
}
#pragma warning restore 1591
