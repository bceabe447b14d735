/*
 * Checks the logger's two outlets: a plain Write must show up as a line in today's log file, and a
 * Write made while a LogMessage handler is attached must reach the handler and not the file. Both
 * checks poll through WaitUntil rather than expecting the result as soon as Write returns.
 * ReadShared reads the file while the logger may still hold it open.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace ThridLibray.Tests
{
    public class LogHelperTests
    {
        /// <summary>
        /// Polls every 5 ms and fails through an assertion once 3000 ms pass, so a lost message
        /// shows as "timed out" rather than a hang.
        /// </summary>
        static void WaitUntil(Func<bool> done)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(waited.ElapsedMilliseconds < 3000, "timed out");
                Thread.Sleep(5);
            }
        }

        static string ReadShared(string file)
        {
            // A file not yet created reads as empty, so the poll keeps waiting instead of
            // throwing.
            if (!File.Exists(file))
            {
                return string.Empty;
            }
            // FileShare.ReadWrite lets this reader open the file while another handle has it open
            // for writing, which avoids a sharing violation.
            using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The logger is process wide and its worker stops for good on Dispose, so one test covers
        /// both of its outlets.
        /// </summary>
        [Fact]
        public void Write_GoesToTheDailyFile_OrToLogMessageWhenHandled()
        {
            string file = Environment.CurrentDirectory + @"\Log\" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
            // The GUID makes the text unique, so a line left by an earlier run cannot satisfy the
            // wait.
            string text = "written " + Guid.NewGuid();
            LogHelper log = LogHelper.Instance;
            try
            {
                log.Write(text, MessageType.Info);
                // The match includes the "] [Info] :" tag before the text and a bare \n after it,
                // so it checks the line's layout as well as its text.
                WaitUntil(() => ReadShared(file).Contains("] [Info] :" + text + "\n"));

                Message got = null;
                EventHandler<LogEventArg> handler = (s, e) => got = e.Log;
                LogHelper.LogMessage += handler;
                log.Write("raised", MessageType.Error);
                WaitUntil(() => got != null);
                // The event is static, so the handler is removed before the assertions; a failed
                // one would otherwise leave it attached.
                LogHelper.LogMessage -= handler;
                Assert.Equal("raised", got.Text);
                Assert.Equal(MessageType.Error, got.Type);
                Assert.DoesNotContain("raised", ReadShared(file));
            }
            finally
            {
                // Runs even when an assertion fails.
                log.Dispose();
            }
        }
    }
}
