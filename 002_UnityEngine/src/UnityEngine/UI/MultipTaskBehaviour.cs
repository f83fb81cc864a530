/*
 * Runs named enumerator tasks in a TaskGroup advanced from this component's Update; a name lets
 * StopTask end one task, and disabling the component stops all of them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// 多任务执行类
    /// </summary>
    [DisallowMultipleComponent]     // 需要初始化，不能任意一个
    public class MultipTaskBehaviour : UIBehaviour
    {
        private TaskGroup _group = new TaskGroup();

        /// <summary>
        /// name只是为了能够停止任务
        /// </summary>
        public void AddTask(string name, IEnumerator e)
        {
            _group.AddTask(name, e);
        }

        public void StopTask(string name)
        {
            _group.Stop(name);
        }

        /// <summary>
        /// Tasks advance only while the component is enabled.
        /// </summary>
        protected virtual void Update()
        {
            _group.Update();
        }

        protected override void OnDisable()
        {
            _group.Stop();
            base.OnDisable();
        }
    }
}
