using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Keeps released objects for reuse: Get hands out a kept one, or a new one when none is kept,
/// and runs onGet on it; Release runs onRelease and keeps the object. Either action may be null.
/// </summary>
internal class ObjectPool<T> where T : new()
{
	private readonly Stack<T> _kept = new Stack<T>();
	private readonly UnityAction<T> _onGet;
	private readonly UnityAction<T> _onRelease;

	public ObjectPool(UnityAction<T> onGet, UnityAction<T> onRelease)
	{
		_onGet = onGet;
		_onRelease = onRelease;
	}

	public T Get()
	{
		T item = _kept.Count > 0 ? _kept.Pop() : new T();
		if (_onGet != null)
			_onGet(item);
		return item;
	}

	public void Release(T item)
	{
		if (_onRelease != null)
			_onRelease(item);
		_kept.Push(item);
	}
}
