using NAudio.Wave;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The tests share environment variables and loopback ports.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace eConnect.Tests
{
    static class TestKit
    {
        /// <summary>
        /// Answers every request with 200 and body until disposed.
        /// </summary>
        public static IDisposable Serve(string baseUrl, string body)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(baseUrl + "/");
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        byte[] bytes = Encoding.UTF8.GetBytes(body);
                        context.Response.KeepAlive = false;
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return listener;
        }

        /// <summary>
        /// Writes 16 kHz 16-bit mono samples to a new WAV file and names it in MIC_WAV.
        /// </summary>
        public static void SetMicrophone(short[] samples)
        {
            string path = Path.GetTempFileName();
            using (WaveFileWriter writer = new WaveFileWriter(path, new WaveFormat(16000, 16, 1)))
                writer.WriteSamples(samples, 0, samples.Length);
            Environment.SetEnvironmentVariable("MIC_WAV", path);
        }

        /// <summary>
        /// Pumps this thread's messages until done or ms have passed.
        /// </summary>
        public static bool PumpUntil(Func<bool> done, int ms)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done() && clock.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }
    }
}
