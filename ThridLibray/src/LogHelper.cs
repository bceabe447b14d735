/*
 * Logs messages asynchronously. Callers enqueue Message objects, and one background thread drains
 * the queue. It either raises LogMessage or, when no handler is attached, appends to a rolling log
 * file. All state is static, so every instance shares one queue, one writer and one worker, and
 * Instance creates the first one. The queue is guarded by a flag taken with
 * Interlocked.CompareExchange: producers spin on it and the worker tries it once per pass. Dispose
 * only raises flags that the worker reads to stop and close the file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;

namespace ThridLibray
{
    /// <summary>
    /// Carries one dequeued Message to LogMessage subscribers.
    /// </summary>
    public class LogEventArg : EventArgs
    {
        private Message _Msg;

        public Message Log
        {
            get { return _Msg; }
        }

        internal LogEventArg(Message msg)
        {
            _Msg = msg;
        }
    }

    public class LogHelper : IDisposable
    {
        private static Queue<Message> _Messages = null;
        /// <summary>
        /// 0 while the queue is free, 1 while a producer or the worker holds it.
        /// </summary>
        private static long _MessageQueueFlag;

        private static string _Path;
        /// <summary>
        /// Read by the worker: while it is 0, messages are still dequeued but dropped.
        /// </summary>
        private static long _Enable;
        private static long _bDisposing;
        private static long _bLooping;
        private static LogType _Type;
        /// <summary>
        /// The moment the current file must be replaced; GetFileName sets it each time a file
        /// opens.
        /// </summary>
        private static DateTime _TimeSign;
        private static StreamWriter _Writer;
        private static LogHelper _Instance = null;
        private static readonly object _InstanceLock = new object();
        public static LogHelper Instance
        {
            // Lazy creation is locked, so threads racing here build one instance and one worker.
            get { lock (_InstanceLock) { if (_Instance == null) { _Instance = new LogHelper(); } } return _Instance; }
        }
        /// <summary>
        /// While any handler is attached, messages go to it and nothing is written to disk.
        /// </summary>
        public static EventHandler<LogEventArg> LogMessage;

        public bool Enable
        {
            set
            {
                Interlocked.Exchange(ref _Enable, value == true ? 1 : 0);
            }
        }

        internal LogHelper()
            : this(Environment.CurrentDirectory + @"\Log\", LogType.Daily)
        {
        }

        /// <summary>
        /// Only the first construction initializes the static state and starts the worker; later
        /// constructions reuse it and ignore their path and type arguments.
        /// </summary>
        internal LogHelper(string path, LogType type)
        {
            if (_Messages == null)
            {
                _Enable = 1;
                _bLooping = 1;
                _MessageQueueFlag = 0;

                _Path = path;
                _Type = type;
                _Messages = new Queue<Message>();
                Thread thd = new Thread(new ThreadStart(Work));
                thd.IsBackground = true;
                thd.Start();
            }
        }

        private void Work()
        {
            while (Interlocked.Read(ref _bLooping) != 0)
            {
                // At most one message is taken per pass. If the flag is busy, the pass is skipped
                // and retried after the 1 ms sleep.
                if (_Messages.Count > 0)
                {
                    Message log = null;
                    if (Interlocked.CompareExchange(ref _MessageQueueFlag, 1, 0) == 0)
                    {
                        log = _Messages.Dequeue();
                        Interlocked.CompareExchange(ref _MessageQueueFlag, 0, 1);
                    }

                    if (log != null && Interlocked.Read(ref _Enable) == 1)
                    {
                        if (LogMessage != null)
                        {
                            LogMessage(this, new LogEventArg(log));
                        }
                        else
                        {
                            FileWrite(log);
                        }
                    }
                }

                // After Dispose clears the looping flag, the loop usually exits before reaching
                // FileClose, so the writer is closed once more after the loop.
                if (Interlocked.Read(ref _bDisposing) == 0)
                    Thread.Sleep(1);
                else
                    FileClose();
            }
            FileClose();
        }

        /// <summary>
        /// Returns the file name for now and moves _TimeSign to the next rollover. With Daily, a
        /// write at 15:30 takes that day's date as its name and the following midnight as the
        /// boundary. Weekly uses the same name format but rolls seven days after the opening day.
        /// Monthly rolls on the first of the next month, and Annually on the first of the next
        /// year.
        /// </summary>
        private string GetFileName(DateTime now)
        {
            string format = string.Empty;

            switch (_Type)
            {
                case LogType.Daily:
                    _TimeSign = new DateTime(now.Year, now.Month, now.Day);
                    _TimeSign = _TimeSign.AddDays(1);
                    format = "yyyy-MM-dd'.log'";
                    break;
                case LogType.Weekly:
                    _TimeSign = new DateTime(now.Year, now.Month, now.Day);
                    _TimeSign = _TimeSign.AddDays(7);
                    format = "yyyy-MM-dd'.log'";
                    break;
                case LogType.Monthly:
                    _TimeSign = new DateTime(now.Year, now.Month, 1);
                    _TimeSign = _TimeSign.AddMonths(1);
                    format = "yyyy-MM'.log'";
                    break;
                case LogType.Annually:
                    _TimeSign = new DateTime(now.Year, 1, 1);
                    _TimeSign = _TimeSign.AddYears(1);
                    format = "yyyy'.log'";
                    break;
            }

            return now.ToString(format);
        }

        /// <summary>
        /// Opens the file lazily on the first write and swaps it once the boundary passes. Any IO
        /// error is swallowed, so that message is lost without notice.
        /// </summary>
        private void FileWrite(Message message)
        {
            try
            {
                DateTime now = DateTime.Now;
                if (_Writer == null)
                    FileOpen(now);

                if (now >= _TimeSign)
                {
                    FileClose();
                    FileOpen(now);
                }

                // Flushing after each line pushes it to the file at once, at the cost of one write
                // per message.
                _Writer.Write("[" + message.DateTime + "] [" + message.Type + "] :" + message.Text + "\n");
                _Writer.Flush();
            }
            catch (Exception)
            {
            }
        }

        private void FileOpen(DateTime dt)
        {
            if (!Directory.Exists(_Path))
                Directory.CreateDirectory(_Path);
            // The name is appended directly to _Path, so the path must end with a separator, as
            // the default does. Append mode keeps earlier lines already written for the same
            // period.
            _Writer = new StreamWriter(_Path + GetFileName(dt), true, Encoding.UTF8);
        }

        private void FileClose()
        {
            if (_Writer != null)
            {
                _Writer.Flush();
                _Writer.Close();
                _Writer.Dispose();
                _Writer = null;
            }
        }

        private void Write(Message message)
        {
            if (message != null)
            {
                while (Interlocked.CompareExchange(ref _MessageQueueFlag, 1, 0) != 0) Thread.Sleep(1);

                _Messages.Enqueue(message);

                Interlocked.CompareExchange(ref _MessageQueueFlag, 0, 1);
            }
        }

        public void Write(string str, MessageType type)
        {
            Write(new Message(str, type));
        }

        public void Write(DateTime dt, string str, MessageType type)
        {
            Write(new Message(dt, str, type));
        }

        /// <summary>
        /// Keeps only the exception's message text, not its type or stack trace.
        /// </summary>
        public void Write(Exception e, MessageType type)
        {
            Write(new Message(e.Message, type));
        }

        /// <summary>
        /// Does not wait for the worker; messages still queued when the loop stops are not written.
        /// </summary>
        public void Dispose()
        {
            Interlocked.CompareExchange(ref _bLooping, 0, 1);
            Interlocked.CompareExchange(ref _bDisposing, 1, 0);
        }
    }
}
