using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System;

namespace RaltaRo.Controller
{
    /// <summary>
    /// Plays one recording through NAudio, with volume, mute, seeking and
    /// variable speed. The position survives closing and reopening the file.
    /// </summary>
    internal sealed class AudioClip : IDisposable
    {
        private readonly string path;
        private AudioFileReader? reader;
        private WaveOutEvent? output;
        /// <summary>
        /// Cached duration; null until known. lengthFailed stops later reads from reopening a file
        /// that already failed, so Length then stays null.
        /// </summary>
        private TimeSpan? length;
        private bool lengthFailed;
        /// <summary>
        /// Playback point kept while no reader is open. Close copies the reader's time back here,
        /// so Play can resume from it.
        /// </summary>
        private TimeSpan position;
        private double volume = 0.5;
        private bool muted;
        private double speed = 1.0;

        public event EventHandler? Ended;

        public AudioClip(string path) { this.path = path; }

        public bool IsPlaying => output?.PlaybackState == PlaybackState.Playing;

        public TimeSpan? Length
        {
            get
            {
                // Reads the duration with a throwaway reader, so the length is available before
                // anything plays.
                if (length == null && !lengthFailed)
                {
                    try
                    {
                        using var file = new AudioFileReader(path);
                        length = file.TotalTime;
                    }
                    catch (Exception ex) { lengthFailed = true; Console.WriteLine(ex.Message); }
                }
                return length;
            }
        }

        public TimeSpan Position
        {
            // While a reader is open it holds the live position; the stored field only applies
            // when closed.
            get => reader?.CurrentTime ?? position;
            set { position = value; if (reader != null) reader.CurrentTime = value; }
        }

        public void SetVolume(double volume, bool muted)
        {
            this.volume = volume;
            this.muted = muted;
            if (reader != null) reader.Volume = Gain;
        }

        /// <summary>
        /// Volume is clamped to 0..1, e.g. 1.4 plays at 1.0. Mute gives silence without losing the
        /// stored volume.
        /// </summary>
        private float Gain => muted ? 0f : (float)Math.Clamp(volume, 0.0, 1.0);

        /// <summary>1.0 is normal; larger plays faster, smaller slower.</summary>
        public double Speed
        {
            get => speed;
            set
            {
                // Changes under 0.001 are treated as no change, so small floating-point
                // differences don't rebuild the output.
                if (Math.Abs(value - speed) < 0.001) return;
                speed = value;

                // The chain is built when playback starts, so a live change restarts it.
                if (output != null)
                {
                    // Read before CloseOutput, which clears output and with it IsPlaying. The
                    // reader stays open, so the position carries over.
                    bool playing = IsPlaying;
                    CloseOutput();
                    if (playing) Play();
                }
            }
        }

        public bool Play()
        {
            try
            {
                if (reader == null)
                {
                    reader = new AudioFileReader(path);
                    // ??= keeps a length already cached by the Length getter.
                    length ??= reader.TotalTime;
                    reader.CurrentTime = position;
                }

                // A clip left at or past its end restarts from zero; otherwise it would stop at
                // once.
                if (reader.CurrentTime >= reader.TotalTime) reader.CurrentTime = TimeSpan.Zero;
                reader.Volume = Gain;

                if (output == null)
                {
                    output = new WaveOutEvent { DesiredLatency = 120 };
                    output.PlaybackStopped += Output_PlaybackStopped;
                    // The chain reads speed only here, which is why the Speed setter rebuilds the
                    // output.
                    output.Init(Chain(reader));
                }

                output.Play();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Close();
                return false;
            }
        }

        public void Pause() => output?.Pause();

        private ISampleProvider Chain(AudioFileReader source)
        {
            // Speeds within 0.001 of 1.0 play the reader directly, with no resampling or pitch
            // shift.
            if (Math.Abs(speed - 1.0) < 0.001) return source;

            // Relabel the audio as if it were recorded at a faster rate, resample it
            // back to the original rate (which is what changes its length), then
            // pitch shift it by the inverse factor so the notes sound unchanged.
            ISampleProvider faster = new RelabeledRate(source, speed);
            // At speed 1.5 and 44100 Hz, the samples are labelled 66150 Hz and resampled to 44100,
            // giving 2/3 of the length. The pitch factor 1/1.5 ≈ 0.667 undoes the pitch rise.
            ISampleProvider resampled = new WdlResamplingSampleProvider(faster, source.WaveFormat.SampleRate);

            return new SmbPitchShiftingSampleProvider(resampled) { PitchFactor = (float)(1.0 / speed) };
        }

        private void Output_PlaybackStopped(object? sender, StoppedEventArgs e)
        {
            // Ignores a stop from an output that has already been replaced or closed.
            if (sender != output) return;
            Close();
            // Close stored the end position, so this is reset afterwards to make the next Play
            // start from the beginning.
            position = TimeSpan.Zero;
            Ended?.Invoke(this, EventArgs.Empty);
        }

        private void CloseOutput()
        {
            if (output == null) return;
            var o = output;
            // The field is cleared and the handler removed before Dispose, so this instance's stop
            // is never reported as the clip ending.
            output = null;
            o.PlaybackStopped -= Output_PlaybackStopped;
            o.Dispose();
        }

        public void Close()
        {
            CloseOutput();
            if (reader != null)
            {
                position = reader.CurrentTime;
                reader.Dispose();
                reader = null;
            }
        }

        public void Dispose() => Close();

        /// <summary>
        /// Passes the source's samples through unchanged but restates its wave format
        /// at the sample rate scaled by the speed, so a downstream resampler changes
        /// the played length.
        /// </summary>
        private sealed class RelabeledRate : ISampleProvider
        {
            private readonly ISampleProvider source;

            public RelabeledRate(ISampleProvider source, double speed)
            {
                this.source = source;
                // The rate is rounded to whole hertz, e.g. 44100 × 1.25 = 55125. The format is
                // declared as IEEE float, matching the float samples passed through.
                WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(
                    (int)Math.Round(source.WaveFormat.SampleRate * speed), source.WaveFormat.Channels);
            }

            public WaveFormat WaveFormat { get; }

            public int Read(float[] buffer, int offset, int count) => source.Read(buffer, offset, count);
        }
    }
}
