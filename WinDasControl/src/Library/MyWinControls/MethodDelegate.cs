/*
 * Declares a parameterless callback signature with no return value.
 */
namespace WinDasControl
{
    public delegate void MethodDelegate();
}
