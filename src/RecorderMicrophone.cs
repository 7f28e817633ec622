/*
 * Records 16-bit mono audio with an NAudio WaveIn, runs each captured buffer through the shared
 * WebRtcFilter and queues the processed bytes in a Fifo. A background thread drains the queue in
 * 320-byte chunks, compresses each chunk with Tools.Zip and raises RecorderMicrophoneSendToNetwork
 * with a ResponseEvent. Start must come before Stop; Stop aborts the sender thread and stops
 * capture, and the stopped handler then disposes the device.
 */
using NAudio.Wave;
using eConnect;

using System;
using System.Linq;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Threading;
using Timer = System.Threading.Timer;

using AudioProcessingModuleCs.Media.Dsp.WebRtc;
namespace eConnect
{
    public class RecorderMicrophone
    {
        WaveIn waveSource;
        Thread ThreadSendMicrophoneSound;
        Fifo fifo;
        WebRtcFilter WebRtcFilter;
        int sampleRate;
        int CountSample = 0;

        public event EventHandler RecorderMicrophoneSendToNetwork;
        public class ResponseEvent : EventArgs
        {
            public byte[] MicrophoneData { get; set; }
        }

        public RecorderMicrophone(int _sampleRate, WebRtcFilter _WebRtcFilter)
        {
            sampleRate = _sampleRate;
            waveSource = new WaveIn();
            waveSource.WaveFormat = new WaveFormat(sampleRate, 16, 1);
            fifo = new Fifo(100000);
            WebRtcFilter = _WebRtcFilter;
        }

        public void Start()
        {

            // The stopped handler disposes the capture device, so a restart opens a new one.
            if (waveSource == null)
                waveSource = new WaveIn() { WaveFormat = new WaveFormat(sampleRate, 16, 1) };
            waveSource.DataAvailable += new EventHandler<WaveInEventArgs>(waveSource_DataAvailable);
            waveSource.RecordingStopped += new EventHandler<StoppedEventArgs>(waveSource_RecordingStopped);
            waveSource.StartRecording();

            ThreadSendMicrophoneSound = new Thread(new ThreadStart(SendVoice));
            ThreadSendMicrophoneSound.Start();

        }

        public void Stop()
        {
            if (ThreadSendMicrophoneSound != null)
            {
                // The send loop has no exit condition, so aborting the thread is how it ends.
                ThreadSendMicrophoneSound.Abort();
                ThreadSendMicrophoneSound = null;
            }
            waveSource.StopRecording();

        }

        void waveSource_DataAvailable(object sender, WaveInEventArgs e)
        {
            bool OutBufferHaveData;
            // The first 11 buffers after construction are dropped: CountSample rises from 0 to 11
            // on them, and only the twelfth call reaches the filter. The counter is never reset,
            // so a restart drops nothing.
            if (CountSample > 10)
            {
                WebRtcFilter.Write(e.Buffer);
                // Read is called repeatedly, each time into a fresh buffer half the byte length,
                // until it reports no more data; only successful reads are queued.
                do
                {
                    Int16[] outBuffer = new Int16[e.Buffer.Length / 2];
                    if (WebRtcFilter.Read(outBuffer, out OutBufferHaveData))
                    {
                        byte[] v = ShortArrayToByteArray(outBuffer);
                        fifo.writeBytes(v, v.Length);
                    }
                } while (OutBufferHaveData);
            }
            else
            {
                CountSample++;
            }

        }

        void waveSource_RecordingStopped(object sender, StoppedEventArgs e)
        {
            if (waveSource != null)
            {
                waveSource.Dispose();
                waveSource = null;
            }

        }

        /// <summary>
        /// Buffer.BlockCopy copies the raw bytes, two per sample, in the machine's byte order.
        /// </summary>
        public byte[] ShortArrayToByteArray(short[] shortArray)
        {
            byte[] byteArray = new byte[shortArray.Length * 2];
            Buffer.BlockCopy(shortArray, 0, byteArray, 0, byteArray.Length);
            return byteArray;
        }

        /// <summary>
        /// Runs action once, about timeout milliseconds later, through the creating thread's
        /// Windows Forms message loop, and then stops the timer.
        /// </summary>
        public void SetTimeout(Action action, int timeout)
        {
            System.Windows.Forms.Timer Responsetimer = new System.Windows.Forms.Timer();
            Responsetimer.Interval = timeout;
            Responsetimer.Tick += (object sender, EventArgs args) =>
            {
                action();
                Responsetimer.Stop();
            };
            Responsetimer.Start();
        }
        private void SendVoice()
        {
            int NoVoiceCounter = 0;
            int samples = 320;
            while (true)
            {
                // Sends only once the queue holds at least 320 bytes. It polls every millisecond
                // while idle and pauses 10 ms after each send.
                if (fifo.Difference_w_r_pointer() >= samples)
                {
                    byte[] MorevoiceData = new byte[samples];

                    for (int i = 0; i < samples; i++)
                    {
                        // Stops early if the read and write pointers meet, leaving the rest of the
                        // chunk zero.
                        if (fifo.rPointer == fifo.wPointer)
                            break;
                        MorevoiceData[i] = fifo.readByte();
                    }


                    byte[] zipvoiceData = Tools.Zip(MorevoiceData);
                    // Nothing is sent when the compressed result is empty or no handler is
                    // attached.
                    if (zipvoiceData.Length != 0)
                    {
                        if (RecorderMicrophoneSendToNetwork != null)
                        {
                            RecorderMicrophoneSendToNetwork(this, new ResponseEvent()
                            {
                                MicrophoneData = zipvoiceData,
                            });
                        }
                    }
                    NoVoiceCounter = 0;
                    Thread.Sleep(10);
                }
                else
                {
                    NoVoiceCounter++;
                    Thread.Sleep(1);
                }
            }
        }
    }
}
