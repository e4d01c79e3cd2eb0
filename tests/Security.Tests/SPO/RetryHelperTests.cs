/*
 * RetryHelper.RetryWebRequestAsync runs against a local HttpListener that answers with a scripted
 * list of status codes. Each answer sets Retry-After to 0, so the server never asks for a wait.
 * The delegate counts its calls and makes one WebRequest per attempt. Each case then compares that
 * count, and whether a WebException escapes, with the expected outcome.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using MivaVex.SecurityManager.SPO;
using Xunit;

namespace Security.Tests.SPO
{
    public class RetryHelperTests
    {
        // Throttling (429) and an unavailable service (503) are retried after the server's
        // Retry-After wait until the attempts run out; any other failure is thrown at once.
        [Theory]
        [InlineData("429,200", 5, 2, true)]
        [InlineData("503,200", 5, 2, true)]
        [InlineData("429,429,200", 2, 2, false)]
        [InlineData("404,200", 5, 1, false)]
        public async Task RetryWebRequestAsync_RetriesOnlyThrottlingUntilTheAttemptsRunOut(string statuses, int maxRetries, int expectedCalls, bool succeeds)
        {
            int port = 20000 + new Random().Next(20000);
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Each request takes the next code from the queue. With maxRetries 2 and the script
            // 429,429,200, both attempts draw a 429 and the WebException escapes. The 200 is never
            // served, so two calls are counted.
            var answers = new Queue<string>(statuses.Split(','));
            Task server = Task.Run(() =>
            {
                while (answers.Count > 0)
                {
                    HttpListenerContext call;
                    // When the listener stops with codes still queued, as in the failing cases,
                    // GetContext throws and the loop ends instead of blocking.
                    try { call = listener.GetContext(); } catch (HttpListenerException) { return; }
                    call.Response.StatusCode = int.Parse(answers.Dequeue());
                    call.Response.Headers["Retry-After"] = "0";
                    call.Response.Close();
                }
            });

            int calls = 0;
            try
            {
                Func<Task> run = () => RetryHelper.RetryWebRequestAsync(async info =>
                {
                    calls++;
                    var request = WebRequest.Create($"http://127.0.0.1:{port}/_api/web");
                    using (await request.GetResponseAsync()) { }
                }, maxRetries);

                if (succeeds)
                    await run();
                else
                    await Assert.ThrowsAsync<WebException>(run);

                // For 404 a single call shows the helper threw without retrying.
                Assert.Equal(expectedCalls, calls);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
