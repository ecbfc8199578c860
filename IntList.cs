/*
 * Growable list of ints that starts with 16 slots, appends through Add, which returns the new
 * item's index, and copies out exactly Count items.
 */
using System;


internal class IntList
{
	private int[] items;

	private int count;

	public int Count
	{
		get
		{
			return count;
		}
	}

	public int this[int index]
	{
		get
		{
			return items[index];
		}
	}

	public IntList()
	{
		items = new int[16];
	}

	public int Add(int value)
	{
		// When the list is full, capacity doubles; for example, the 17th Add grows 16 slots to 32.
		if (count == items.Length)
		{
			int[] array = new int[count * 2];
			Array.Copy(items, 0, array, 0, count);
			items = array;
		}
		items[count] = value;
		int index = count;
		count = index + 1;
		return index;
	}

	public int[] ToArray()
	{
		int[] array = new int[count];
		Array.Copy(items, 0, array, 0, count);
		return array;
	}
}
