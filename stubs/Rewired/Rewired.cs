// Stand-in for the Rewired input plug-in: only the namespace, which CarModifierUi imports.
namespace Rewired
{
    internal static class Placeholder
    {
    }
}
