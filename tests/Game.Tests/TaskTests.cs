/*
 * Tests for the coroutine Task. An enumerator that yields Task.Call on another enumerator runs the
 * inner one to its end before it resumes, and each yield waits for the next update.
 */
using System.Collections;
using System.Collections.Generic;
using Xunit;

public class TaskTests
{
	List<string> _log = new List<string>();

	IEnumerator Inner(string name)
	{
		_log.Add(name + "1");
		yield return null;
		_log.Add(name + "2");
	}

	IEnumerator Outer()
	{
		_log.Add("o1");
		yield return Task.Call(Inner("a"));
		yield return Task.Call(Inner("b"));
		_log.Add("o2");
	}

	[Fact]
	public void NestedCoroutinesRunInOrderAndStartRestarts()
	{
		var task = new Task(false);
		task.Start(Outer());
		// The loop is capped at 20 updates, so a run that never ends fails the assert instead of
		// hanging.
		for (int i = 0; i < 20 && task.IsRunning; i++) task.Update();
		Assert.False(task.IsRunning);
		Assert.Equal(new[] { "o1", "a1", "a2", "b1", "b2", "o2" }, _log);

		_log.Clear();
		task.Start(Outer());
		task.Update();
		task.Start(Outer()); // restart drops the old run
		for (int i = 0; i < 20 && task.IsRunning; i++) task.Update();
		Assert.Equal(new[] { "o1", "a1", "a2", "b1", "b2", "o2" }, _log.GetRange(_log.Count - 6, 6));
		// o1 appears twice but o2 only once, because the first run was dropped before it finished.
		Assert.Equal(2, _log.FindAll(s => s == "o1").Count);
		Assert.Single(_log.FindAll(s => s == "o2"));
	}

	[Fact]
	public void AutoUpdatedTasksStepOnUpdateAllAndStopEndsThem()
	{
		var task = new Task(true);
		task.Start(Outer());
		for (int i = 0; i < 3; i++) Task.UpdateAll(i * 33);
		Assert.Contains("a1", _log);
		task.Stop();
		Assert.False(task.IsRunning);
		int count = _log.Count;
		// After Stop, UpdateAll no longer steps the task.
		Task.UpdateAll(200);
		Assert.Equal(count, _log.Count);
	}
}
