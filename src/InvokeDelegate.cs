/*
 * Declares a parameterless delegate type that returns nothing, for use within this assembly.
 */
namespace PrideRen.Ui
{
    internal delegate void InvokeDelegate();
}
