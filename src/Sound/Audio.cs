using NAudio.Wave;

namespace RaltaRo.Sound
{
    public static class Audio
    {
        /// <summary>Fills Utilities.audioDevices with the names of the sound input devices, by device number.</summary>
        public static void GetAudioInputDevices()
        {
            Utilities.audioDevices.Clear();
            for (int i = 0; i < WaveIn.DeviceCount; i++)
                Utilities.audioDevices.Add(WaveIn.GetCapabilities(i).ProductName);
        }
    }
}
