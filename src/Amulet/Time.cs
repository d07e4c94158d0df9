/*
 * Global timing values with no logic of their own; TimeScale starts at 1.
 */
namespace Amulet {
    public static class Time {
        public static float FromStartTime;
        public static float DeltaTime;
        public static int FrameCount;
        public static float TimeScale = 1f;
    }
}
