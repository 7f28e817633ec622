// Stand-in for the sound card's speaker, NAudio's winmm WaveOutEvent. In real time it takes the
// provider's audio and, when SPEAKER_WAV is set, writes it to that WAV file.
using System;
using System.Diagnostics;
using System.Threading;

namespace NAudio.Wave
{
    public class WaveOutEvent : IWavePlayer
    {
        private IWaveProvider provider;
        private WaveFileWriter writer;
        private Thread thread;
        private volatile bool playing;

        /// <summary>
        /// Both start at 0 in this stub, unlike NAudio's WaveOutEvent, which sets 2 buffers and 300
        /// ms; Render divides by NumberOfBuffers, so both must be set before Play.
        /// </summary>
        public int NumberOfBuffers { get; set; }
        public int DesiredLatency { get; set; }
        /// <summary>
        /// Volume is kept but not applied to the audio here, unlike NAudio.
        /// </summary>
        public float Volume { get; set; } = 1;
        public PlaybackState PlaybackState { get; private set; }
        public WaveFormat OutputWaveFormat { get { return provider.WaveFormat; } }
        public event EventHandler<StoppedEventArgs> PlaybackStopped;

        public void Init(IWaveProvider waveProvider)
        {
            provider = waveProvider;
            string path = Environment.GetEnvironmentVariable("SPEAKER_WAV");
            if (!string.IsNullOrEmpty(path))
                writer = new WaveFileWriter(path, provider.WaveFormat);
        }

        public void Play()
        {
            if (playing)
                return;
            playing = true;
            PlaybackState = PlaybackState.Playing;
            thread = new Thread(Render) { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Each DesiredLatency / NumberOfBuffers ms, reads that much audio and writes it out.
        /// </summary>
        private void Render()
        {
            int period = DesiredLatency / NumberOfBuffers;
            byte[] buffer = new byte[provider.WaveFormat.ConvertLatencyToByteSize(period)];
            Stopwatch clock = Stopwatch.StartNew();
            for (long n = 1; playing; n++)
            {
                int read = provider.Read(buffer, 0, buffer.Length);
                if (writer != null)
                    writer.Write(buffer, 0, read);
                Thread.Sleep((int)Math.Max(0, n * period - clock.ElapsedMilliseconds));
            }
        }

        public void Pause()
        {
            EndThread();
            PlaybackState = PlaybackState.Paused;
        }

        public void Stop()
        {
            Dispose();
            if (PlaybackStopped != null)
                PlaybackStopped(this, new StoppedEventArgs());
        }

        private void EndThread()
        {
            playing = false;
            if (thread != null)
                thread.Join();
            thread = null;
        }

        public void Dispose()
        {
            EndThread();
            PlaybackState = PlaybackState.Stopped;
            if (writer != null)
                writer.Dispose();
            writer = null;
        }
    }
}
