using System;
using System.Collections.Generic;
using UnityEngine;

// ObjectBehaviour 类拥有引用的效果, 用以 go 绑定到第 0 行数据, 被销毁时 lua 侧也同步销毁, 可以添加代码来引用数据, 方便 Debug
public class ObjRefBehaviour : MonoBehaviour
{
	public List<object> GetList() {
		return _list;
	}

	public void AddRef(object obj) {
		// Nulls and duplicates are ignored here, but AddRefList adds its items without either
		// check.
		if (obj != null && !_list.Contains(obj)) {
			_list.Add(obj);
		}
	}

	public void AddRefList(List<object> list) {
		_list.AddRange(list);
	}

	public void ClearRef() {
		_list.Clear();
	}

	// 找出 reference 的对象
	public static T GetRef<T>(GameObject go) where T : class {
		// Returns the first item that is a T. It returns null when the component is missing or
		// nothing matches.
		var mb = go.GetComponent<ObjRefBehaviour>();
		if (mb != null) {
			foreach (var item in mb.GetList()) {
				if (item is T) {
					return (item as T);
				}
			}
		}
		return null;
	}

	private List<object> _list = new List<object>();
}
