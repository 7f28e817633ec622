// Stand-in for the WebRTC filter of the AudioProcessingModuleCs library: the recorded 16-bit samples
// come out unchanged, in whole blocks of the reader's size.
using System;
using System.Collections.Generic;

namespace AudioProcessingModuleCs.Media.Dsp.WebRtc
{
    public class WebRtcFilter : EchoCancelFilter
    {
        private readonly Queue<short> samples = new Queue<short>();

        public void Write(byte[] recorded)
        {
            for (int i = 0; i + 1 < recorded.Length; i += 2)
                samples.Enqueue(BitConverter.ToInt16(recorded, i));
        }

        /// <summary>
        /// Fills outBuffer only when a whole block is queued; moreFrames tells whether another is.
        /// </summary>
        public bool Read(short[] outBuffer, out bool moreFrames)
        {
            bool whole = samples.Count >= outBuffer.Length;
            if (whole)
            {
                for (int i = 0; i < outBuffer.Length; i++)
                    outBuffer[i] = samples.Dequeue();
            }
            moreFrames = samples.Count >= outBuffer.Length;
            return whole;
        }
    }
}
