using System;

namespace VelneTra.Exceptions
{
    /// <summary>
    /// The sortition number is already taken in the racer's age and weight category.
    /// </summary>
    public class SortitionNumberNotCorrectException : Exception
    {
    }
}
