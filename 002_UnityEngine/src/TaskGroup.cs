/*
 * Names coroutine tasks that all run on one TaskRunner, so a caller can start, restart or stop a
 * task by name. Update must be called for any of them to advance.
 */
using System.Collections;
using System.Collections.Generic;

public class TaskGroup
{
    Dictionary<string, Task> _tasks = new Dictionary<string, Task>();
    TaskRunner _runner = new TaskRunner();

    public TaskGroup() { }

    public Task GetTask(string name, bool create_new)
    {
        Task task;
        if (!_tasks.TryGetValue(name, out task))
        {
            if (create_new)
            {
                // A task is created only for a new name. AddTask with a name already present
                // reuses that task and starts the new enumerator on it.
                task = _runner.AddTask();
                _tasks.Add(name, task);
            }
        }

        return task;
    }

    public Task AddTask(string name, IEnumerator e)
    {
        Task task = this.GetTask(name, true);
        task.Start(e);
        return task;
    }

    public void Stop(string name)
    {
        // Passing false avoids creating a task just to stop it. An unknown name does nothing, and
        // a stopped task keeps its entry in the map.
        Task task = this.GetTask(name, false);
        if (task != null)
        {
            task.Stop();
        }
    }

    public void Stop()
    {
        _runner.Stop();
    }
    
    public void Update()
    {
        _runner.Update();
    }
}
