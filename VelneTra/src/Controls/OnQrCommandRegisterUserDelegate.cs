/*
 * Declares a parameterless callback delegate type that returns nothing.
 */
namespace VelneTra.Controls
{
    public delegate void OnQrCommandRegisterUserDelegate();
}
