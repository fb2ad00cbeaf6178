/*
 * Subclass of AnalyticsImpl with no overrides, so each inherited tracking method does nothing.
 */
namespace Qualetro
{
    public sealed class UnityImpl : AnalyticsImpl {
        public UnityImpl() {
        }
    }
}
