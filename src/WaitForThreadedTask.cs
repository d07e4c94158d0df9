using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Lets a coroutine yield until an action finishes on a background task. The action runs off the
/// main thread; an exception it throws is thrown again on the main thread, in the waiting coroutine.
/// </summary>
internal class WaitForThreadedTask : CustomYieldInstruction {
    // Volatile, so the exception written before the flag clears is seen once the flag reads false.
    private volatile bool _isRunning;
    private ExceptionDispatchInfo _exception;

    public override bool keepWaiting {
        get {
            if (_isRunning) {
                return true;
            }
            _exception?.Throw();
            return false;
        }
    }

    public WaitForThreadedTask(Action task) {
        _isRunning = true;
        new Task(() => {
            try {
                task();
            } catch (Exception e) {
                _exception = ExceptionDispatchInfo.Capture(e);
            }
            _isRunning = false;
        }).Start();
    }
}
