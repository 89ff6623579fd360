/*
 * Empty type that holds no state and has only a parameterless constructor.
 */
namespace Paratext.Python
{
    public sealed class TextEnumPy
    {
        public TextEnumPy()
        {
        }
    }
}
