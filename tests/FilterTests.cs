/*
 * Checks Filter's Butterworth low- and high-pass, moving averages, notch and band-pass by their
 * outputs once settled. It also checks that the block methods give the same integers as the
 * per-sample methods. Sine takes cycles per sample, so the alternating ±1 input is the Nyquist
 * frequency, 0.5.
 */
using System;
using System.Linq;
using Xunit;

namespace eConnect.Tests
{
    public class FilterTests
    {
        static double[] Sine(double frequency, int count)
        {
            return Enumerable.Range(0, count).Select(i => 1000 * Math.Sin(2 * Math.PI * frequency * i)).ToArray();
        }

        static double Last(Filter filter, double[] input)
        {
            double output = 0;
            foreach (double sample in input)
                output = filter.OnLineFilter(sample);
            return output;
        }

        static double Peak(double[] output)
        {
            // Only the second half counts, so the start-up transient is ignored.
            return output.Skip(output.Length / 2).Max(Math.Abs);
        }

        [Fact]
        public void ButterworthLowPassAndHighPass()
        {
            double[] dc = Enumerable.Repeat(1.0, 300).ToArray();
            double[] nyquist = Enumerable.Range(0, 300).Select(i => i % 2 == 0 ? 1.0 : -1.0).ToArray();

            // After 300 samples, a 2-pole low-pass must pass DC at gain 1 to 6 decimals. A 4-pole
            // one must bring Nyquist below 1e-3, and a high-pass must bring DC to 0.
            Assert.Equal(1, Last(new Filter(0.1, 2, "Lowpass", 0), dc), 6);
            Filter lowPass = new Filter(0.1, 4, "Lowpass", 0);
            Assert.InRange(Math.Abs(Last(lowPass, nyquist)), 0, 1e-3);
            Assert.Equal(0, Last(new Filter(0.1, 2, "Highpass", 0), dc), 6);
        }

        [Fact]
        public void MovingAverages()
        {
            // One input of 10 gives 1, and nine more give 10: a mean of the last ten inputs, with
            // the window starting at zero.
            Filter average = new Filter(0, "Lowpass");
            Assert.Equal(1, average.OnLineFilter(10));
            Assert.Equal(10, Last(average, Enumerable.Repeat(10.0, 9).ToArray()));

            // Inputs 3, 6 and 9 must end at 3.
            Filter baseline = new Filter(3, "Highpass");
            Assert.Equal(3, Last(baseline, new double[] { 3, 6, 9 }));
        }

        [Fact]
        public void NotchRemovesItsFrequencyPassesDcAndRetunes()
        {
            Filter notch = new Filter(0.05, 0, "NotchFilter", 0);
            double[] tone = Sine(0.05, 2000);
            notch.FastNotchFilter(ref tone, 0, tone.Length);
            Assert.InRange(Peak(tone), 0, 1);
            Filter online = new Filter(0.05, 0, "NotchFilter", 0);
            Assert.InRange(Peak(Sine(0.05, 2000).Select(online.OnLineFilter).ToArray()), 0, 1);
            double[] dc = Enumerable.Repeat(1.0, 2000).ToArray();
            notch.FastNotchFilter(ref dc, 0, dc.Length);
            // The notch must leave DC at 1 once settled.
            Assert.Equal(1, dc.Last(), 6);

            // After NotchFilterInit(100, 0), the same filter must notch a tone at 0.1 cycles per
            // sample instead of 0.05.
            notch.NotchFilterInit(100, 0);
            double[] retuned = Sine(0.1, 2000);
            notch.FastNotchFilter(ref retuned, 0, retuned.Length);
            Assert.InRange(Peak(retuned), 0, 1);
        }

        [Fact]
        public void BandPassRunsTheLowPassThenTheHighPass()
        {
            // The band-pass must match, to 9 decimals, the 0.1 low-pass output fed into the 0.01
            // high-pass, sample by sample from rest.
            Filter bandPass = new Filter(0.01, 0.1, 0);
            Filter lowPass = new Filter(0.1, 2, "Lowpass", 0);
            Filter highPass = new Filter(0.01, 2, "Highpass", 0);
            foreach (double sample in Sine(0.05, 300))
            {
                double data = sample;
                bandPass.FastAllFilter(ref data);
                Assert.Equal(highPass.OnLineFilter(lowPass.OnLineFilter(sample)), data, 9);
            }
        }

        [Fact]
        public void BlockFiltersEqualTheirSampleBySampleTwinsFromRest()
        {
            int[] input = Sine(0.05, 200).Select(x => (int)x).ToArray();
            Filter lowPass = new Filter(0.1, 2, "Lowpass", 0);
            Filter highPass = new Filter(0.1, 2, "Highpass", 0);
            Filter notch = new Filter(0.05, 0, "NotchFilter", 0);
            int[] low = (int[])input.Clone();
            int[] high = (int[])input.Clone();
            int[] notched = (int[])input.Clone();

            lowPass.Fast2PLPF(ref low, 0, low.Length);
            highPass.Fast2PHPF(ref high, 0, high.Length);
            notch.FastNF(ref notched, 0, notched.Length);

            // The per-sample calls run on the same instances right after the block calls, so they
            // match only if the per-sample path still starts from rest. The int casts truncate
            // both sides in the same way.
            Assert.Equal(input.Select(x => (int)lowPass.OnLineFilter(x)), low);
            Assert.Equal(input.Select(x => (int)highPass.OnLineFilter(x)), high);
            Assert.Equal(input.Select(x => (int)notch.NotchFiltering(x)), notched);
        }
    }
}
