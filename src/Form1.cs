/*
 * Form1 starts a CheckServer when it loads and writes each reported server's Url and Time into a
 * label, using BeginInvoke so the label is set on the UI thread. Start makes one WebRtcFilter and
 * gives it to both a PlayerAudio and a RecorderMicrophone. Each recorded chunk is unzipped and
 * written into the player's fifo, so the microphone is heard locally. Start, Stop and closing the
 * form all call StopAudio, which stops the recorder before the player.
 */
using System;
using System.Windows.Forms;
using AudioProcessingModuleCs.Media.Dsp.WebRtc;

namespace eConnect
{
    /// <summary>
    /// Shows the first backend server that is up, and plays the microphone back through the
    /// speaker between Start and Stop.
    /// </summary>
    public partial class Form1 : Form
    {
        // 320-byte frames are 10 ms of 16-bit mono at this rate.
        private const int sampleRate = 16000;
        CheckServer checkServer;
        PlayerAudio playerAudio;
        RecorderMicrophone recorderMicrophone;

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            checkServer = new CheckServer();
            checkServer.EventHandlerCheckServer += CheckServer_EventHandlerCheckServer;
            checkServer.Start();
        }

        private void CheckServer_EventHandlerCheckServer(object sender, EventArgs e)
        {
            CheckServer.ResponseEvent response = (CheckServer.ResponseEvent)e;
            BeginInvoke(new Action(() => { labelServer.Text = response.Url + "  " + response.Time; }));
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            // Calling StopAudio first means a second Start stops the running pair before new ones
            // replace them.
            StopAudio();
            WebRtcFilter webRtcFilter = new WebRtcFilter();
            PlayerAudio player = new PlayerAudio(sampleRate, webRtcFilter);
            recorderMicrophone = new RecorderMicrophone(sampleRate, webRtcFilter);
            // The network side is no part of this program, so the microphone is heard here.
            recorderMicrophone.RecorderMicrophoneSendToNetwork += (object s, EventArgs args) =>
            {
                // MicrophoneData is unzipped before it goes into the fifo, so the fifo gets the
                // bytes the unzip returns.
                byte[] voice = Tools.Unzip(((RecorderMicrophone.ResponseEvent)args).MicrophoneData);
                player.fifo.writeBytes(voice, voice.Length);
            };
            recorderMicrophone.Start();
            // The player is stored before it starts, so StopAudio can still stop it when Start
            // returns 0.
            playerAudio = player;
            if (playerAudio.Start() == 0)
                MessageBox.Show("The audio output could not start.", Text);
        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            StopAudio();
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            StopAudio();
        }

        private void StopAudio()
        {
            // The null checks let StopAudio run before any Start. Setting the fields to null makes
            // repeated calls do nothing.
            if (recorderMicrophone != null)
            {
                recorderMicrophone.Stop();
                recorderMicrophone = null;
            }
            if (playerAudio != null)
            {
                playerAudio.Stop();
                playerAudio = null;
            }
        }
    }
}
