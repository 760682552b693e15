/*
 * Enumerates seven haptic feedback kinds: selection, outcome notices and three impact strengths.
 */
namespace MoreMountains.NiceVibrations {
  public enum HapticTypes
  {
    Selection,
    Success,
    Warning,
    Failure,
    LightImpact,
    MediumImpact,
    HeavyImpact
  }
}
