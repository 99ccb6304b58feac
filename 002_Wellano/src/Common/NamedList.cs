/*
 * Keeps elements in list order beside a map from name to position, so each item is reachable by
 * index and by name. Names are compared with OrdinalIgnoreCase and must be non-empty and unique.
 * Every mutator updates list and map together. The map's Add throws on a duplicate name before the
 * list changes. Contains, IndexOf and Remove use the list's item equality rather than names.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Wellano.Common
{
	public class NamedList<T> : IList<T> where T : IHasName
	{
		private readonly List<T> elements;
		/// <summary>
		/// Holds each element's current index. Insert, RemoveAt and SwitchPlaces rewrite the entry
		/// of every element whose position moves.
		/// </summary>
		private readonly Dictionary<string, int> namesToIndices;

		public int Count
		{
			get { return elements.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public NamedList(int capacity)
		{
			elements = new List<T>(capacity);
			namesToIndices = new Dictionary<string, int>(capacity, StringComparer.OrdinalIgnoreCase);
		}

		public NamedList() : this(1)
		{
		}

		/// <summary>
		/// Names skip ValidateName here; a repeated name, ignoring case, makes Dictionary.Add throw
		/// ArgumentException.
		/// </summary>
		public NamedList(IEnumerable<T> enumerable) : this()
		{
			elements = new List<T>(enumerable);

			for (int i = 0; i < elements.Count; i++)
			{
				namesToIndices.Add(elements[i].Name, i);
			}
		}

		private static void ValidateName(string name)
		{
			if (string.IsNullOrEmpty(name)) throw new ArgumentNullOrEmptyException(nameof(name));
		}

		public void Clear()
		{
			elements.Clear();
			namesToIndices.Clear();
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			elements.CopyTo(array, arrayIndex);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return elements.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public bool Contains(T item)
		{
			return elements.Contains(item);
		}

		public int IndexOf(T item)
		{
			return elements.IndexOf(item);
		}

		/// <summary>
		/// A null or empty name throws ArgumentNullOrEmptyException instead of returning false.
		/// </summary>
		public bool TryGetIndex(string name, out int index)
		{
			ValidateName(name);
			return namesToIndices.TryGetValue(name, out index);
		}

		/// <exception cref="KeyNotFoundException">
		/// If an element by name 'name' doesn't exist.
		/// </exception>
		public int NameToIndex(string name)
		{
			ValidateName(name);

			try
			{
				return namesToIndices[name];
			}
			catch (KeyNotFoundException exc)
			{
				throw new KeyNotFoundException("Cannot find element '" + name + "'", exc);
			}
		}

		public T this[int index]
		{
			get { return elements[index]; }
			set
			{
				if (value == null) throw new ArgumentNullException(nameof(value));

				string newName = value.Name;
				ValidateName(newName);

				string oldName = elements[index].Name;

				// The map ignores case, so a case-only rename keeps its key. Any other name already
				// in the map throws before the old name is removed.
				if (!newName.Equals(oldName, StringComparison.OrdinalIgnoreCase))
				{
					namesToIndices.Add(newName, index);
					namesToIndices.Remove(oldName);
				}

				elements[index] = value;
			}
		}

		/// <exception cref="ArgumentNullOrEmptyException"/>
		/// <exception cref="KeyNotFoundException"/>
		public T this[string name]
		{
			get { return this[NameToIndex(name)]; }
			set { this[NameToIndex(name)] = value; }
		}

		public bool TryGetValue(string name, out T value)
		{
			if (TryGetIndex(name, out int i))
			{
				value = this[i];
				return true;
			}

			value = default;
			return false;
		}

		/// <exception cref="System.ArgumentNullException"/>
		public void Add(T item)
		{
			if (item == null) throw new ArgumentNullException(nameof(item));
			string name = item.Name;
			ValidateName(name);

			// Registering the name first means a duplicate throws while the list is still
			// unchanged.
			namesToIndices.Add(name, elements.Count);
			elements.Add(item);
		}

		public void Insert(int index, T item)
		{
			if (item == null) throw new ArgumentNullException(nameof(item));
			string name = item.Name;
			ValidateName(name);

			namesToIndices.Add(name, index);
			elements.Insert(index, item);
			// Shifts the entries after the insertion point: inserting X at 1 into [A, B, C] gives
			// [A, X, B, C], and the loop sets B to 2 and C to 3.
			for (int i = elements.Count, j = index + 1; i > j; j++)
			{
				namesToIndices[elements[j].Name] = j;
			}
		}

		public void RemoveAt(int index)
		{
			string name = elements[index].Name;
			namesToIndices.Remove(name);
			elements.RemoveAt(index);

			// Later elements move down by one: removing index 1 from [A, B, C] leaves [A, C], and
			// the loop sets C to 1.
			for (int i = elements.Count, j = index; i > j; j++)
			{
				namesToIndices[elements[j].Name] = j;
			}
		}

		public void RemoveAt(string name)
		{
			ValidateName(name);
			int index = namesToIndices[name];
			RemoveAt(index);
		}

		public bool Remove(T item)
		{
			// Removes the first element equal to item by list equality, not by name.
			int index = IndexOf(item);

			if (index >= 0)
			{
				RemoveAt(index);
				return true;
			}

			return false;
		}

		/// <summary>
		/// With i equal to j, list and map end up unchanged.
		/// </summary>
		public void SwitchPlaces(int i, int j)
		{
			T item1 = elements[i];
			T item2 = elements[j];
			elements[i] = item2;
			elements[j] = item1;
			namesToIndices[item1.Name] = j;
			namesToIndices[item2.Name] = i;
		}
	}
}
