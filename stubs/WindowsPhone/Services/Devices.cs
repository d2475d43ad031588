// Stand-in for the phone's vibration motor (Microsoft.Devices.VibrateController): prints what it would do.
using System;

namespace Microsoft.Devices
{
    public sealed class VibrateController
    {
        private VibrateController() { }

        public static VibrateController Default { get; } = new VibrateController();

        /// <summary>Prints `[Vibrate] N ms`. The phone refuses durations over 5 seconds.</summary>
        public void Start(TimeSpan duration)
        {
            if (duration < TimeSpan.Zero || duration > TimeSpan.FromSeconds(5)) throw new ArgumentOutOfRangeException(nameof(duration));
            Console.Out.WriteLine("[Vibrate] " + (long)duration.TotalMilliseconds + " ms");
        }
    }
}
