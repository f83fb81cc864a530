/*
 * Drives a single Task from Update; StartTask starts it, and StopTask or disabling the component
 * stops it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// 单任务执行类
    /// </summary>
    public class SingleTaskBehaviour : UIBehaviour
    {
        private Task _task = new Task(false);

        public void StartTask(IEnumerator e)
        {
            _task.Start(e);
        }

        public void StopTask()
        {
            _task.Stop();
        }

        protected virtual void Update()
        {
            _task.Update();
        }

        protected override void OnDisable()
        {
            _task.Stop();
            base.OnDisable();
        }
    }
}
