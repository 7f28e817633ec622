/*
 * Tests the audio classes on top of the stubs. RecorderMicrophone reads a WAV microphone set by
 * TestKit, and the test checks which bytes it sends and whether it starts again. PlayerAudio's
 * Read is checked for its gain and silence, Fifo for how it wraps, and SetTimeout for running on a
 * thread that pumps messages.
 */
using AudioProcessingModuleCs.Media.Dsp.WebRtc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;

namespace eConnect.Tests
{
    public class AudioTests
    {
        [Fact]
        public void RecorderSendsTheRecordingAfterItsFirstElevenBuffersIn320ByteChunksAndRestarts()
        {
            short[] recording = Enumerable.Range(0, 24000).Select(i => (short)(i * 7)).ToArray();
            TestKit.SetMicrophone(recording);
            // Each stub buffer is 100 ms, 16000 × 2 / 10 = 3200 bytes, so the first eleven take
            // 35200 bytes; of the 48000 recorded, 12800 bytes remain, forty 320-byte chunks.
            byte[] expected = new byte[recording.Length * 2 - 11 * 3200];
            Buffer.BlockCopy(recording, 11 * 3200, expected, 0, expected.Length);
            List<byte[]> chunks = new List<byte[]>();

            RecorderMicrophone recorder = new RecorderMicrophone(16000, new WebRtcFilter());
            recorder.RecorderMicrophoneSendToNetwork += (object sender, EventArgs e) =>
            {
                byte[] chunk = Tools.Unzip(((RecorderMicrophone.ResponseEvent)e).MicrophoneData);
                lock (chunks)
                    chunks.Add(chunk);
            };
            recorder.Start();
            // The event comes from the recorder's thread, so every access to chunks takes the
            // lock.
            bool enough = SpinWait.SpinUntil(() => { lock (chunks) return chunks.Count * 320 >= expected.Length; }, 10000);
            recorder.Stop();

            Assert.True(enough);
            Assert.All(chunks, chunk => Assert.Equal(320, chunk.Length));
            // Only the first 12800 bytes are compared, because the stub sends silence after the
            // file ends and more chunks may already have come.
            Assert.Equal(expected, chunks.SelectMany(chunk => chunk).Take(expected.Length));

            int sent = chunks.Count;
            // The same recorder must send new chunks after a second Start, within 5 s.
            recorder.Start();
            bool restarted = SpinWait.SpinUntil(() => { lock (chunks) return chunks.Count > sent; }, 5000);
            recorder.Stop();
            Assert.True(restarted);
        }

        [Fact]
        public void PlayerGatesQuietSamplesAmplifiesTheRestAndFillsWithSilence()
        {
            PlayerAudio player = new PlayerAudio(16000, new WebRtcFilter());
            short[] samples = { 20, 20000, 30000, -20000 };
            byte[] bytes = new byte[8];
            Buffer.BlockCopy(samples, 0, bytes, 0, 8);
            player.fifo.writeBytes(bytes, 8);

            float[] buffer = new float[7];
            Assert.Equal(6, player.Read(buffer, 1, 6));
            // Four samples fill slots 1 to 4, and slot 0 before the offset stays 0. The quiet 20
            // comes out as 2, ±20000 becomes ±24000 by a gain of 1.2, and 30000 × 1.2 is held at
            // 32767. Slots 5 and 6 get silence, and Read still returns the full 6.
            Assert.Equal(new float[] { 0, 2, 24000, 32767, -24000, 0, 0 }, buffer.Select(x => x * 32768));
        }

        [Fact]
        public void FifoWrapsAcrossTheEndAndCountsUnreadBytes()
        {
            // With 8 bytes of room, six writes and six reads leave both pointers at 6. The next
            // five bytes land at 6, 7, 0, 1 and 2, so the write pointer wraps to 3 with five bytes
            // unread.
            Fifo fifo = new Fifo(8);
            fifo.writeBytes(new byte[6], 6);
            for (int i = 0; i < 6; i++)
                fifo.readByte();
            fifo.writeBytes(new byte[] { 7, 8, 9, 10, 11 }, 5);

            Assert.Equal(3, fifo.wPointer);
            Assert.Equal(5, fifo.Difference_w_r_pointer());
            Assert.Equal(new byte[] { 7, 8, 9, 10, 11 }, Enumerable.Range(0, 5).Select(i => fifo.readByte()));
            Assert.Equal(0, fifo.Difference_w_r_pointer());
        }

        [Fact]
        public void SetTimeoutRunsTheActionOnceAfterTheTimeoutOnThePumpingThread()
        {
            RecorderMicrophone recorder = new RecorderMicrophone(16000, new WebRtcFilter());
            List<int> threads = new List<int>();
            Stopwatch clock = Stopwatch.StartNew();
            long ranAt = 0;
            // Makes this thread's message queue, as a window would.
            System.Windows.Forms.Application.DoEvents();
            recorder.SetTimeout(() =>
            {
                threads.Add(Thread.CurrentThread.ManagedThreadId);
                ranAt = clock.ElapsedMilliseconds;
            }, 300);
            // The action must run on this thread while it pumps messages. Pumping for the whole
            // second with no exit condition also shows it runs only once.
            TestKit.PumpUntil(() => false, 1000);

            Assert.Equal(new[] { Thread.CurrentThread.ManagedThreadId }, threads);
            // The upper bound allows for timer and pumping delay.
            Assert.InRange(ranAt, 300, 900);
        }
    }
}
