using System.Collections.Generic;

/// <summary>
/// Random picks and shuffling of lists and arrays, with the engine's Random.
/// </summary>
public static class ListExtensions
{
	/// <summary>
	/// One element picked at random; the default value for an empty or missing list.
	/// </summary>
	public static T Random<T>(this IList<T> list)
	{
		if (list == null || list.Count == 0)
			return default(T);
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Puts the elements in a random order, in place.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}
}
