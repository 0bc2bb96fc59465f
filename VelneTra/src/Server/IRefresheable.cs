/*
 * Contract for types that reload their data when RefreshData is called.
 */
namespace VelneTra.Server
{
    internal interface IRefresheable
    {
        void RefreshData();
    }
}
