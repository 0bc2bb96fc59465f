/*
 * A class with only an empty parameterless constructor and no state.
 */
namespace VelneTra.Context
{
    class NavigationController
    {
        public NavigationController()
        {
        }
    }
}
