// Stand-in for Nice Vibrations (MoreMountains.NiceVibrations), a device's haptics: prints each vibration.
using System;

namespace MoreMountains.NiceVibrations {
  public static class MMVibrationManager {
    public static void iOSInitializeHaptics() { }
    public static void Haptic(HapticTypes type) => Console.WriteLine("haptic: " + type);
  }
}
