using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Coroutine runner. Each Update steps the coroutine until it yields: "yield return null" (or any
/// plain value) waits for the next Update, "yield return Task.Call(e)" runs e as a nested
/// coroutine and resumes the caller in the same step once e ends. Tasks made with auto_update are
/// stepped by UpdateAll while they run; the others only by their owner's Update calls.
/// An exception inside the coroutine stops the task and goes to MyExpception.HandleException.
/// </summary>
public class Task
{
	#region attributes

	private static List<Task>		_auto_tasks						= new List<Task>();

	// The list a running task sits in: _auto_tasks for auto_update, a TaskRunner's run list, or none.
	private List<Task>				_run_list;
	private Stack<IEnumerator>		_stack							= new Stack<IEnumerator>();

	public bool IsRunning
	{
		get { return _stack.Count > 0; }
	}

	#endregion

	#region functions

	public Task(bool auto_update)
	{
		_run_list = auto_update ? _auto_tasks : null;
	}

	public Task(ArrayListT<Task> run_list)
	{
		_run_list = run_list;
	}

	// The marker a coroutine yields to run e nested: e itself.
	public static object Call(IEnumerator e)
	{
		return e;
	}

	/// <summary>
	/// Steps every running auto-updated task once. A snapshot is iterated, so tasks may start or
	/// stop meanwhile; a task started here takes its first step on the next call. now_ms is not
	/// needed, as no coroutine waits on time.
	/// </summary>
	public static void UpdateAll(int now_ms)
	{
		foreach (Task task in _auto_tasks.ToArray()) {
			task.Update();
		}
	}

	/// <summary>
	/// Drops any current run and starts e; its first step comes with the next Update.
	/// </summary>
	public void Start(IEnumerator e)
	{
		Stop();
		_stack.Push(e);
		if (_run_list != null) {
			_run_list.Add(this);
		}
	}

	public void Stop()
	{
		_stack.Clear();
		if (_run_list != null) {
			_run_list.Remove(this);
		}
	}

	public void Update()
	{
		try {
			while (_stack.Count > 0) {
				IEnumerator top = _stack.Peek();
				if (!top.MoveNext()) {
					_stack.Pop();
					continue;
				}
				IEnumerator nested = top.Current as IEnumerator;
				if (nested == null) {
					break;
				}
				_stack.Push(nested);
			}
		} catch (Exception e) {
			Stop();
			MyExpception.HandleException(e);
			return;
		}
		if (_stack.Count == 0) {
			Stop();
		}
	}

	#endregion
}
