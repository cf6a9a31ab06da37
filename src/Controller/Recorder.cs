/*
 * Records audio from one input device into a WAV file, optionally amplified by a gain factor.
 * StartRecording opens the device and the file writer and subscribes SourceStreamDataAvailable,
 * which receives each captured buffer. StopRecording closes the device and then the writer, and a
 * null writer is how the handler and StopRecording tell that nothing is open.
 */
using NAudio.Wave;
using System;
using System.IO;

namespace RaltaRo.Controller
{
    internal class Recorder(int inputDeviceIndex, string folderPath, string fileName)
    {
        #region Fields

        private WaveIn sourceStream;
        private WaveFileWriter waveWriter;

        private readonly string FolderPath = folderPath;
        private readonly string FileName = fileName;
        private readonly int InputDeviceIndex = inputDeviceIndex;

        public bool isRecording;

        public float Gain { get; set; } = 1.0f;
        #endregion

        public void StartRecording()
        {
            // 44100 Hz stereo; this NAudio constructor gives 16-bit PCM, which the gain loop in
            // SourceStreamDataAvailable assumes.
            sourceStream = new()
            {
                DeviceNumber = InputDeviceIndex,
                WaveFormat = new(44100, 2)
            };

            sourceStream.DataAvailable += SourceStreamDataAvailable;

            if (!Directory.Exists(FolderPath))
                Directory.CreateDirectory(FolderPath);

            waveWriter = new(Path.Combine(FolderPath, FileName), sourceStream.WaveFormat);

            // Einmaliges Laden der Default-Gain-Einstellung (zur Laufzeit änderbar)
            try
            {
                // Overwrites any Gain set before StartRecording was called.
                Gain = Properties.Settings.Default.SoundInputGain;
            }
            catch { }

            // Aufnahme starten
            try
            {
                sourceStream.StartRecording();
            }
            catch
            {
                // Both objects are released and nulled before rethrowing, so isRecording stays
                // false.
                waveWriter.Dispose();
                waveWriter = null;
                sourceStream.Dispose();
                sourceStream = null;
                throw;
            }
            isRecording = true;
        }

        public void SourceStreamDataAvailable(object sender, WaveInEventArgs e)
        {
            // Drops buffers that arrive once the writer is gone.
            if (waveWriter == null) return;

            // Wenn Gain kaum von 1 abweicht, schreibe direkt (schneller Pfad)
            if (Math.Abs(Gain - 1.0f) < 0.0001f)
            {
                waveWriter.Write(e.Buffer, 0, e.BytesRecorded);
                waveWriter.Flush();
                return;
            }

            // 16-bit PCM Samples -> kopiere und multipliziere (mit Clamping)
            int bytes = e.BytesRecorded;
            // Copies only BytesRecorded bytes, not the whole device buffer.
            byte[] buf = new byte[bytes];
            Array.Copy(e.Buffer, 0, buf, 0, bytes);

            // Little-endian sample pairs: 20000 × gain 2.0 = 40000, clamped to 32767; an odd
            // trailing byte is written unchanged.
            for (int i = 0; i + 1 < bytes; i += 2)
            {
                int sample = (short)(buf[i] | (buf[i + 1] << 8));
                int amplified = (int)(sample * Gain);
                if (amplified > short.MaxValue) amplified = short.MaxValue;
                if (amplified < short.MinValue) amplified = short.MinValue;
                short outVal = (short)amplified;
                buf[i] = (byte)(outVal & 0xFF);
                buf[i + 1] = (byte)((outVal >> 8) & 0xFF);
            }

            waveWriter.Write(buf, 0, bytes);
            waveWriter.Flush();
        }

        public void StopRecording()
        {
            if (sourceStream != null)
            {
                sourceStream.StopRecording();
                sourceStream.Dispose();
                sourceStream = null;
            }

            // isRecording is reset only when a writer was open.
            if (waveWriter == null) return;

            waveWriter.Dispose();
            waveWriter = null;
            isRecording = false;
        }
    }
}
