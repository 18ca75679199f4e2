/*
 * Translate uses the range's own key; Default uses the generic key.
 */
namespace Prinonor.MvvmCross.Plugins.Localisation.DateTimePrettifier
{
    public enum DateTimePrettifierState
    {
        Translate,
        Default
    }
}
