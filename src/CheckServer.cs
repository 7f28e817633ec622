/*
 * Probes four configured base URLs at once and reports the first one whose IsUp route answers
 * "true". Start builds one IsUp shared by four threads, each running CheckBaseUrl on one URL. The
 * winner raises EventHandlerIsUp, which CheckServer handles by aborting all four threads and
 * passing the URL and elapsed time on through EventHandlerCheckServer. The shared EventCheckServer
 * flag lets at most one success through per IsUp instance.
 */
using System.Configuration;
using NAudio.Wave;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace eConnect
{
    public class CheckServer
    {
        public event EventHandler EventHandlerCheckServer;
        
        /// <summary>
        /// Returns once the threads are started and awaits nothing, so the finished task does not
        /// mean any server has answered.
        /// </summary>
        public async Task Start()
        {
            isUp = new IsUp();
            // Subscribed before any thread starts, because CheckBaseUrl skips raising the event
            // when nobody is subscribed.
            isUp.EventHandlerIsUp += IsUp_EventHandlerIsUp;
            Thread1 = new Thread(new ThreadStart(() => { isUp.CheckBaseUrl(isUp.BaseUrl1); }));
            Thread2 = new Thread(new ThreadStart(() => { isUp.CheckBaseUrl(isUp.BaseUrl2); }));
            Thread3 = new Thread(new ThreadStart(() => { isUp.CheckBaseUrl(isUp.BaseUrl3); }));
            Thread4 = new Thread(new ThreadStart(() => { isUp.CheckBaseUrl(isUp.BaseUrl4); }));
            Thread1.Start();
            Thread2.Start();
            Thread3.Start();
            Thread4.Start();
        }

        private void IsUp_EventHandlerIsUp(object sender, EventArgs e)
        {
            string Url = ((ResponseEvent)e).Url;
            string Time = ((ResponseEvent)e).Time;

            // Stops the other probes once one server has answered.
            Thread1.Abort();
            Thread2.Abort();
            Thread3.Abort();
            Thread4.Abort();
            
            if (EventHandlerCheckServer != null)
            {
                ResponseEvent e1 = new ResponseEvent();
                e1.Url = Url;
                e1.Time = Time;

                EventHandlerCheckServer(this, e1);
            }
        }

        public class ResponseEvent : EventArgs
        {
            public string Url { get; set; }
            public string Time { get; set; }
        }

        private IsUp isUp;
        private Thread Thread1;
        private Thread Thread2;
        private Thread Thread3;
        private Thread Thread4;

        public class IsUp
        {
            public event EventHandler EventHandlerIsUp;
            private int EventCheckServer = 0;
            private readonly string RouteUrl = "/api/Elife/IsUp";
            public readonly string BaseUrl1 = ConfigurationManager.AppSettings["BaseUrl1"];
            public readonly string BaseUrl2 = ConfigurationManager.AppSettings["BaseUrl2"];
            public readonly string BaseUrl3 = ConfigurationManager.AppSettings["BaseUrl3"];
            public readonly string BaseUrl4 = ConfigurationManager.AppSettings["BaseUrl4"];

            public async Task CheckBaseUrl(string BaseUrl)
            {
                DateTime StartTime = DateTime.Now;
                using (HttpClient client = new HttpClient())
                {
                    HttpResponseMessage response = await client.GetAsync(BaseUrl + RouteUrl);
                    // EventCheckServer acts as a first-winner flag: once one URL has answered
                    // "true", later successes are ignored even before their body is read.
                    if (response.IsSuccessStatusCode && EventCheckServer == 0)
                    {
                        string responseString = await response.Content.ReadAsStringAsync();
                        // Interlocked.Exchange sets the flag and returns its old value in one
                        // atomic step, so if two replies pass the earlier check together, only the
                        // one that sees 0 raises the event. The body must be exactly "true".
                        if (responseString == "true" && EventHandlerIsUp != null && Interlocked.Exchange(ref EventCheckServer, 1) == 0)
                        {
                            DateTime EndTime = DateTime.Now;

                            ResponseEvent e1 = new ResponseEvent();
                            e1.Url = BaseUrl;
                            // TimeSpan text measured from before the HttpClient is created, e.g. a
                            // 120 ms round trip gives "00:00:00.1200000".
                            e1.Time = (EndTime - StartTime).ToString();

                            EventHandlerIsUp(this, e1);
                        }
                    }
                }
            }
        }
    }
}
