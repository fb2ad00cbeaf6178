// Stands in for the community TaskManager script (companion of src/Task.cs): runs an enumerator as a
// coroutine on a hidden MonoBehaviour that can be started, paused, unpaused and stopped.
using System.Collections;
using UnityEngine;

public class TaskManager : MonoBehaviour
{
    private static TaskManager runner;

    public class TaskState
    {
        public delegate void FinishedHandler(bool manual);

        public event FinishedHandler Finished;

        private readonly IEnumerator routine;
        private bool stopped;

        public TaskState(IEnumerator c)
        {
            routine = c;
        }

        public bool Running { get; private set; }

        public bool Paused { get; private set; }

        public void Start()
        {
            Running = true;
            Runner().StartCoroutine(Run());
        }

        public void Stop()
        {
            stopped = true;
            Running = false;
        }

        public void Pause() { Paused = true; }

        public void Unpause() { Paused = false; }

        /// <summary>
        /// Waits one frame first, then steps the enumerator, handing each yielded value on to the engine,
        /// until it ends or is stopped; Finished tells whether Stop ended it.
        /// </summary>
        private IEnumerator Run()
        {
            yield return null;
            while (Running)
            {
                if (Paused)
                    yield return null;
                else if (routine.MoveNext())
                    yield return routine.Current;
                else
                    Running = false;
            }
            if (Finished != null)
                Finished(stopped);
        }
    }

    public static TaskState CreateTask(IEnumerator coroutine)
    {
        return new TaskState(coroutine);
    }

    private static TaskManager Runner()
    {
        if (runner == null)
            runner = new GameObject("TaskManager").AddComponent<TaskManager>();
        return runner;
    }
}
