// Stand-in for NAudio.WinForms' WaveIn (that package is not served here and does not restore for net8.0-windows).
// NAudio.WinMM's WaveInEvent records from the same winmm input devices with the same members.
namespace NAudio.Wave
{
    public class WaveIn : WaveInEvent
    {
    }
}
