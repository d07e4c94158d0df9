using System;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Lets a coroutine yield until an action finishes on a background task. The action runs off the
/// main thread.
/// </summary>
internal class WaitForThreadedTask : CustomYieldInstruction {
    private bool _isRunning;

    public override bool keepWaiting => _isRunning;

    public WaitForThreadedTask(Action task) {
        _isRunning = true;
        new Task(() => {
            task();
            _isRunning = false;
        }).Start();
    }
}
