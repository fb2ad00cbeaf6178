/*
 * This is an empty sealed class deriving from SingletonMB<AdsControl>, with no members of its own.
 */
namespace Qualetro
{
    public sealed class AdsControl : SingletonMB<AdsControl>
    {
    }
}
