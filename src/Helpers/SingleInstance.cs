using Torritix.Asimov.FrameworkCore.Shell;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// Provides a way to restrict an application to its first instance.
    /// </summary>
    public sealed class SingleInstance : IDisposable
    {
        private const int NAMEDPIPE_CONNECT_TIMEOUT = 5000;
        private const int TRANSFER_BUFFER_SIZE = 4096;

        /// <summary>
        /// Static, so callbacks from every instance in the process are serialized. Only one pipe
        /// server with the name, limited to one instance, exists at a time.
        /// </summary>
        private static SemaphoreSlim _Semaphore = new SemaphoreSlim(1, 1);

        private string ActivateEventName => _ApplicationSessionAwareId + "-Event";
        private string PipeName => _ApplicationSessionAwareId + "-Pipe";

        readonly string _ApplicationSessionAwareId;
        readonly Mutex _ProcessStartMutex;
        readonly EventWaitHandle _FirstInstanceActivateEvent;
        RegisteredWaitHandle _FirstInstanceActivateCallbackHandle;

        /// <summary>
        /// Occurs when arguments of a non-first instance are ready.
        /// </summary>
        public event ArgumentsReadyEventHandler ArgumentsReady;

        /// <summary>
        /// Gets Whether the application is the first process started.
        /// </summary>
        public bool IsFirstInstance { get; private set; }

        /// <summary>
        /// Store the name of the mutex that manages synchronized access to shared resources within the application,
        /// and store an application-session-aware identifier.
        /// </summary>
        public SingleInstance(string strMutexName, string strApplicationSessionAwareId)
        {
            _ApplicationSessionAwareId = strApplicationSessionAwareId;
            _ProcessStartMutex = new Mutex(false, strMutexName);
            // The event is shared between processes by name. AutoReset means each Set releases a
            // single wait.
            _FirstInstanceActivateEvent = new EventWaitHandle(false, EventResetMode.AutoReset, ActivateEventName);
            // WaitOne(0) tries to take the mutex without waiting. Only the process that gets it is
            // the first instance.
            IsFirstInstance = _ProcessStartMutex.WaitOne(0, false);
        }

        /// <summary>
        /// Startups SingleInstance. Returns if first instance is being started.
        /// </summary>
        /// <param name="strarrArg">Arguments received.</param>
        public StartupResult Startup(string[] strarrArg)
        {
            // Is the first instance in the current session.
            if (IsFirstInstance)
            {
                // The first instance raises ArgumentsReady synchronously for its own arguments
                // before it starts listening.
                ArgumentsReadyEventArgs objArgs = new ArgumentsReadyEventArgs(true, strarrArg);
                OnArgumentsReady(objArgs);

                // If the "ArgumentsReady" event is cancelled by the user, skip the subsequent startup procedure.
                if (objArgs.Cancel)
                {
                    return StartupResult.BreakStartup;
                }

                // Once a signal is received, receive the arguments of the other instance.
                _FirstInstanceActivateCallbackHandle =
                    ThreadPool.RegisterWaitForSingleObject(_FirstInstanceActivateEvent, FirstInstanceActivate_Callback,
                    null, -1, false);

                return StartupResult.ContinueStartup;
            }

            // Otherwise, signal the first one and send it the arguments.
            try
            {
                // The signal must come before Connect, because the first instance only creates the
                // pipe server in response to it. The client then waits up to 5 s.
                _FirstInstanceActivateEvent.Set();
                using (var clientPipeStream = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
                {
                    clientPipeStream.Connect(NAMEDPIPE_CONNECT_TIMEOUT);
                    // leaveOpen keeps the pipe for its own using. Disposing the writer first
                    // flushes the lines before the pipe closes.
                    using (var writer = new StreamWriter(clientPipeStream, Encoding.UTF8, TRANSFER_BUFFER_SIZE, true))
                    {
                        // One argument per line. An argument that contains a line break arrives as
                        // several arguments.
                        foreach (var item in strarrArg)
                        {
                            writer.WriteLine(item);
                        }
                    }
                }

                return StartupResult.FirstInstanceActivated;
            }
            catch
            {
                // Any failure, such as no server within 5 s or a broken pipe, is reported only as
                // this result.
                return StartupResult.FailedActivateFirstInstance;
            }
        }

        /// <summary>
        /// Dispose Class SingleInstance, Release the mutex.
        /// </summary>
        public void Dispose()
        {
            if (IsFirstInstance)
            {
                _FirstInstanceActivateCallbackHandle?.Unregister(_FirstInstanceActivateEvent);
                // A mutex has thread affinity. ReleaseMutex throws unless Dispose runs on the
                // thread that took the mutex in the constructor.
                _ProcessStartMutex.ReleaseMutex();
            }
            _ProcessStartMutex.Dispose();
            _FirstInstanceActivateEvent.Dispose();
        }

        /// <summary>
        /// Called when the activate signal is set; reads the arguments sent by the other instance.
        /// </summary>
        private async void FirstInstanceActivate_Callback(object state, bool timedOut)
        {
            await _Semaphore.WaitAsync();
            try
            {
                var objStringList = new List<string>();
                using (var objPipeServerStream = new NamedPipeServerStream(
                    PipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                {
                    Task objWaitTask = null;
                    Task objDelayTask;
                    // The delay is cancelled once either task completes so that it does not keep running.
                    using (CancellationTokenSource objCancellation = new CancellationTokenSource())
                    {
                        // WaitForConnection blocks, so it runs on its own task to be raced against
                        // the delay.
                        var objWaitingTask = Task.Factory.StartNew(objPipeServerStream.WaitForConnection);
                        objDelayTask = Task.Delay(NAMEDPIPE_CONNECT_TIMEOUT, objCancellation.Token);
                        objWaitTask = await (Task.WhenAny(objWaitingTask, objDelayTask));
                        objCancellation.Cancel();
                    }

                    // On timeout nothing is read, and ArgumentsReady still fires with an empty
                    // array.
                    if (objWaitTask != objDelayTask)
                    {
                        using (var objReader = new StreamReader(objPipeServerStream, Encoding.UTF8, false, TRANSFER_BUFFER_SIZE, true))
                        {
                            string strLine;
                            // Reading ends when the client closes its end of the pipe.
                            while ((strLine = await objReader.ReadLineAsync().ConfigureAwait(false)) != null)
                            {
                                objStringList.Add(strLine);
                            }
                        }
                    }
                }
                // This is raised on a thread-pool thread, not the UI thread.
                OnArgumentsReady(new ArgumentsReadyEventArgs(true, objStringList.ToArray()));
            }
            finally
            {
                _Semaphore.Release();
            }
        }

        private void OnArgumentsReady(ArgumentsReadyEventArgs e)
        {
            ArgumentsReady?.Invoke(this, e);
        }
    }
}
