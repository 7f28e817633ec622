// Stand-in for the sound card's microphone, NAudio's winmm WaveIn. In real time it hands on the
// WAV file named by MIC_WAV, 100 ms a buffer, then silence; all silence when MIC_WAV is unset.
using System;
using System.Diagnostics;
using System.Threading;

namespace NAudio.Wave
{
    public class WaveIn : IWaveIn
    {
        private WaveFileReader reader;
        private Thread thread;
        private volatile bool recording;

        /// <summary>
        /// WaveFormat starts null in this stub, unlike NAudio's WaveIn, which defaults to 8 kHz
        /// 16-bit mono, so the caller must set it before StartRecording.
        /// </summary>
        public WaveFormat WaveFormat { get; set; }
        public event EventHandler<WaveInEventArgs> DataAvailable;
        public event EventHandler<StoppedEventArgs> RecordingStopped;

        public void StartRecording()
        {
            string path = Environment.GetEnvironmentVariable("MIC_WAV");
            if (!string.IsNullOrEmpty(path))
            {
                reader = new WaveFileReader(path);
                if (!reader.WaveFormat.Equals(WaveFormat))
                    throw new InvalidOperationException("MIC_WAV is not " + WaveFormat);
            }
            recording = true;
            thread = new Thread(Record) { IsBackground = true };
            thread.Start();
        }

        private void Record()
        {
            Stopwatch clock = Stopwatch.StartNew();
            for (long n = 1; recording; n++)
            {
                Thread.Sleep((int)Math.Max(0, n * 100 - clock.ElapsedMilliseconds));
                byte[] buffer = new byte[WaveFormat.AverageBytesPerSecond / 10];
                if (reader != null)
                    reader.Read(buffer, 0, buffer.Length);
                if (recording && DataAvailable != null)
                    DataAvailable(this, new WaveInEventArgs(buffer, buffer.Length));
            }
        }

        public void StopRecording()
        {
            EndThread();
            if (RecordingStopped != null)
                RecordingStopped(this, new StoppedEventArgs());
        }

        private void EndThread()
        {
            recording = false;
            if (thread != null)
                thread.Join();
            thread = null;
        }

        public void Dispose()
        {
            EndThread();
            if (reader != null)
                reader.Dispose();
            reader = null;
        }
    }
}
