/*
 * Tests CheckServer against local listeners from TestKit.Serve. Start must raise its event once
 * for a server that answers true and report that URL and a positive time. IsUp.CheckBaseUrl must
 * raise only for a body of exactly "true", and only on the first such answer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace eConnect.Tests
{
    public class CheckServerTests
    {
        [Fact]
        public void StartRaisesOnceWithTheServerThatIsUp()
        {
            const string url = "http://127.0.0.1:51802";
            int raised = 0;
            CheckServer.ResponseEvent response = null;
            CheckServer checkServer = new CheckServer();
            checkServer.EventHandlerCheckServer += (object sender, EventArgs e) =>
            {
                Interlocked.Increment(ref raised);
                response = (CheckServer.ResponseEvent)e;
            };
            using (TestKit.Serve(url, "true"))
            {
                checkServer.Start();
                Assert.True(SpinWait.SpinUntil(() => raised > 0, 10000));
                // Waiting another half second with the server still up gives any second raise time
                // to arrive before the count is checked.
                Thread.Sleep(500);
            }
            Assert.Equal(1, raised);
            Assert.Equal(url, response.Url);
            Assert.True(TimeSpan.Parse(response.Time) > TimeSpan.Zero);
        }

        [Fact]
        public async Task IsUpRaisesOnlyForTheFirstBodyThatIsExactlyTrue()
        {
            const string url = "http://127.0.0.1:51805";
            int raised = 0;
            CheckServer.IsUp isUp = new CheckServer.IsUp();
            isUp.EventHandlerIsUp += (object sender, EventArgs e) => raised++;

            // "True" differs only in case, so this must not raise.
            using (TestKit.Serve(url, "True"))
                await isUp.CheckBaseUrl(url);
            Assert.Equal(0, raised);

            using (TestKit.Serve(url, "true"))
            {
                await isUp.CheckBaseUrl(url);
                // A second matching answer to the same IsUp must not raise again.
                await isUp.CheckBaseUrl(url);
            }
            Assert.Equal(1, raised);
        }
    }
}
