/*
 * Runs Form1 end to end on the stubs. A loopback server answers true, and the test waits for the
 * label to start with that URL. It clicks Start, pumps messages for three seconds, clicks Stop and
 * closes the form. The WAV that SPEAKER_WAV names must then hold the microphone tone played back
 * louder.
 */
using NAudio.Wave;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace eConnect.Tests
{
    public class Form1Tests
    {
        [Fact]
        public void ShowsTheServerThatIsUpAndPlaysTheMicrophoneBack()
        {
            // 500 Hz at 16 kHz peaks at exactly 10000 every 32 samples.
            short[] tone = Enumerable.Range(0, 48000).Select(i => (short)Math.Round(10000 * Math.Sin(2 * Math.PI * 500 * i / 16000))).ToArray();
            TestKit.SetMicrophone(tone);
            const string url = "http://127.0.0.1:51803";
            string speaker = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("SPEAKER_WAV", speaker);

            using (TestKit.Serve(url, "true"))
            {
                Form1 form = new Form1();
                form.Show();
                Control label = form.Controls["labelServer"];
                Assert.True(TestKit.PumpUntil(() => label.Text.StartsWith(url + " "), 10000), label.Text);
                ((Button)form.Controls["buttonStart"]).PerformClick();
                TestKit.PumpUntil(() => false, 3000);
                ((Button)form.Controls["buttonStop"]).PerformClick();
                form.Close();
            }

            using (WaveFileReader reader = new WaveFileReader(speaker))
            {
                float[] played = new float[reader.SampleCount];
                int count = reader.ToSampleProvider().Read(played, 0, played.Length);
                // More than 16000 samples must have been written in the three seconds pumped.
                Assert.True(count > 16000);
                // The tone's peak of 10000 must come out at 12000, the player's gain of 1.2,
                // compared as a float to 4 decimals.
                Assert.Equal(12000 / 32768f, played.Take(count).Max(Math.Abs), 4);
            }
        }
    }
}
