/*
 * Creates tasks bound to a shared run list and advances or stops each task found in that list.
 * IsDone turns true once the list is empty.
 */
using System;
using System.Collections;

public class TaskRunner
{
    ArrayListT<Task> _run_list = new ArrayListT<Task>();

    public TaskRunner() { }

	public Task[] GetRunningTasks()
	{
		return _run_list.Array;
	}
	
    public bool IsDone
    {
        get { return _run_list.Count == 0; }
    }

    public Task AddTask()
    {
        // The task is handed the run list; joining and leaving it is up to Task.
        return new Task(_run_list);
    }

    public void Stop()
    {
        foreach (Task task in _run_list.Array)
        {
            task.Stop();
        }
    }

    public void Update()
    {
        foreach (Task task in _run_list.Array)
        {
            task.Update();
        }
    }

    public void Run(IEnumerator e)
    {
        this.AddTask().Start(e);
    }
}
