/*
 * Wraps a plain array that starts with 32 slots and never shrinks. Grow swaps in a larger copy, so
 * an Array reference taken earlier points to the old, smaller array.
 */
using System;

// 动态 table, 会自动增加, 不会自动减少
public class DynArray<T>
{
	public DynArray() {
		_array = new T[32];
	}

	// 如果数组长度不够, 将对数组长度加倍, 直到够用为止, 实际长度肯定 >= min_size
	public void Grow(int min_size) {
		if (_array.Length < min_size) {
			int new_size = MathUtils.MakePowerOfTwo(min_size);

			var new_list = new T[new_size];
			for (int i = 0; i < _array.Length; i++) {
				new_list[i] = _array[i];
			}
			_array = new_list;
		}
	}

	public T[] Array { get { return _array; } }

	public int MaxLength { get { return _array.Length; } }

	private T[] _array;

}
