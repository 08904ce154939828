using System;

namespace Zenmetor.AOps.MainThreadCallbackPump
{
    /// <summary>
    /// Hands callbacks from any thread over to the main thread.
    /// </summary>
    public interface IMainThreadCallbackPump
    {
        /// <summary>
        /// Safe to call from any thread. The callback runs later on the main thread, in the order
        /// of the calls.
        /// </summary>
        void CallOnMainThread(Action callback);
    }
}
