using System.Collections;

/// <summary>
/// A Task object represents a coroutine.  Tasks can be started, paused, and stopped.
/// It is an error to attempt to start a task that has been stopped or which has
/// naturally terminated.
/// </summary>
public class Task
{
    /// <summary>
    /// 종료시 호출할 메소드의 형식
    /// </summary>
    /// <param name="manual">직접 Stop을 수행하였는가?</param>
    public delegate void FinishedHandler(bool manual);
    /// <summary>
    /// 종료시 호출됩니다.
    /// </summary>
    public event FinishedHandler Finished;

    /// <summary>
    /// Every member forwards to this TaskManager state. Finished is relayed from it.
    /// </summary>
    private TaskManager.TaskState task;

    public Task(IEnumerator c, bool autoStart)
    {
        Init(c, autoStart);
    }

    /// <summary>
    /// Starts immediately, like autoStart = true.
    /// </summary>
    public Task(IEnumerator c)
    {
        Init(c, true);
    }

    private void Init(IEnumerator c, bool autoStart)
    {
        task = TaskManager.CreateTask(c);
        // Subscribed before the optional Start, so the handler is in place before the coroutine
        // can run.
        task.Finished += TaskFinished;

        if (autoStart)
            Start();
    }

    public bool Running
    {
        get { return task.Running; }
    }

    public bool Paused
    {
        get { return task.Paused; }
    }

    public void Start()
    {
        task.Start();
    }

    public void Stop()
    {
        task.Stop();
    }

    public void Pause()
    {
        task.Pause();
    }

    public void Unpause()
    {
        task.Unpause();
    }

    /// <summary>
    /// Finished is raised only when there are subscribers.
    /// </summary>
    private void TaskFinished(bool manual)
    {
        if (Finished != null)
            Finished(manual);
    }
}
