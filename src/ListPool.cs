/*
 * Shares one static pool of lists per element type, so vertex work reuses lists instead of
 * allocating new ones. The pool is given a callback that clears a list, so a reused list starts
 * empty. Callers must hand each list back once and stop using it afterward.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

// ListPool is a utility class to manage reuse of List.
// It is based on an internal pool of list that can be reused.
// It has a Get method that either returns a reused list or new if
// non exists.
// The Release method is used to make the list available for reuse.
internal static class ListPool<T>
{
	// Object pool to avoid allocations.
	private static readonly ObjectPool<List<T>> s_ListPool =
		new ObjectPool<List<T>>(null, l => l.Clear());

	/// <summary>
	/// Get a new List. This will either be a reused list or a new one.
	/// </summary>
	public static List<T> Get()
	{
		return s_ListPool.Get();
	}

	/// <summary>
	/// Release the specified list and return it to the pool.
	/// </summary>
	/// <param name="toRelease">To release.</param>
	public static void Release(List<T> toRelease)
	{
		s_ListPool.Release(toRelease);
	}
}
