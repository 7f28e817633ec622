using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System;
using AudioProcessingModuleCs.Media.Dsp.WebRtc;

namespace eConnect
{
    /// <summary>
    /// Playback source for NAudio: turns 16-bit PCM bytes from fifo into float samples and hands
    /// each played 320-byte frame to the echo canceller as its reference.
    /// </summary>
    public class PlayerAudio : ISampleProvider
    {
        public Fifo fifo;
        IWavePlayer player;
        int NoiseCounter;
        WebRtcFilter webRtcFilter;
        private const int frame_size = 320;
        byte[] data_q = new byte[frame_size];
        int q = 0;

        public PlayerAudio(int sampleRate, WebRtcFilter _webRtcFilter)
        {
            WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, 1);
            fifo = new Fifo(100000);
            webRtcFilter = _webRtcFilter;
        }

        public int Start()
        {
            try
            {
                if (player == null)
                {
                    // NAudio splits DesiredLatency across the buffers, so each of the two holds
                    // about 40 ms.
                    player = new WaveOutEvent { NumberOfBuffers = 2, DesiredLatency = 80 };
                    player.Init(new SampleToWaveProvider(this));
                }
                player.Play();

            }
            catch
            {
                return 0;
            }
            return 1;

        }

        public void Stop()
        {
            if (player == null)
                return;
            player.Dispose();
            player = null;
        }
        public WaveFormat WaveFormat { get; private set; }

        /// <summary>
        /// Always returns sampleCount, so the output never reports end of stream; when fifo is
        /// empty the gap is filled with silence.
        /// </summary>
        public int Read(float[] buffer, int offset, int sampleCount)
        {

            // Calculate the scaling factor based on the desired increase in volume
            float scalingFactor = 1.2f;

            // Define the threshold for noise filtration
            short noiseThreshold = 25;
            int inputCounter = 0;
            for (var i = 0; i < sampleCount; i++)
            {

                // q only takes even values, so the reset fires at 320, after bytes 318 and 319
                // have filled the frame.
                if (q >= frame_size - 1)   // check every 10ms
                {
                    q = 0;
                    webRtcFilter.RegisterFramePlayed(data_q);

                }

                // Equal read and write pointers mean the FIFO is empty.
                if ((fifo.wPointer != fifo.rPointer))   // read voice if voice item in the FIFO.
                {
                    byte[] sampleBytes = new byte[2];
                    sampleBytes[0] = fifo.readByte();
                    sampleBytes[1] = fifo.readByte();
                    data_q[q] = sampleBytes[0];
                    data_q[q + 1] = sampleBytes[1];
                    q += 2;
                    NoiseCounter++;
                    inputCounter++;
                    // Convert the input bytes to a 16-bit sample
                    short sample = BitConverter.ToInt16(sampleBytes, 0);

                    // Apply noise thresholding

                    if (Math.Abs(sample) < noiseThreshold)
                    {
                        // Filter out the noise (set to zero or any other appropriate value)
                        sample = (short)(sample * 0.1);
                    }
                    else
                    {
                        // Increase the volume by multiplying the sample with the scaling factor
                        sample = (short)Math.Max(-32768f, Math.Min(32767f, sample * scalingFactor));
                    }

                    // Clip the sample to the range [-32768, 32767] to prevent overflow
                    if (sample > 32767)
                        sample = 32767;
                    else if (sample < -32768)
                        sample = -32768;

                    // Convert the 16-bit sample to a float value in the range [-1.0, 1.0]
                    float floatSample = sample / 32768f;

                    // Quiet samples (below 25) drop to a tenth, others gain 1.2 and clamp: 20000
                    // gives 24000, 30000 gives 32767, 20 gives 2.
                    buffer[i + offset] = floatSample;

                }
                else
                {
                    // Silence is not copied into data_q, so the echo reference carries only
                    // received audio.
                    buffer[i + offset] = 0;
                }

            }
            return sampleCount;
        }
    }
}
