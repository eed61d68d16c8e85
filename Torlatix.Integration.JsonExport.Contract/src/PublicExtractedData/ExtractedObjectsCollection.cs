using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON;
using CodeJam;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{/// <summary>Collection of <see cref="ExtractedObject"/></summary>
	[DebuggerDisplay("Count = {Count}")]
	public sealed class ExtractedObjectsCollection : ICollection<ExtractedObject>, IEquatable<ExtractedObjectsCollection>
	{
		/// <summary>
		/// Keyed by ExtractedObject.Id, which cannot change while the object is attached.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly Dictionary<OID, ExtractedObject> _objectMap = new Dictionary<OID, ExtractedObject>();
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Lazy<ReadOnlyDictionary<OID, ExtractedObject>> _idDictionary;

		internal ExtractedObjectsCollection(ExtractedData extractedData)
		{
			ExtractedData = extractedData;
			ResetCache();
		}

		/// <summary>Gets the owner of this collection</summary>
		public ExtractedData ExtractedData { get; }

		/// <summary>Gets the number of values contained in this collection of <see cref="ExtractedObject"/></summary>
		public int Count => _objectMap.Count;

		/// <summary>Gets the read-only collection of (<see cref="ExtractedObject.Id"/>, <see cref="ExtractedObject"/>) contained in this collection</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public ReadOnlyDictionary<OID, ExtractedObject> IdDictionary => _idDictionary.Value;

		/// <summary>Add extracted object</summary>
		public void Add(ExtractedObject obj)
		{
			Code.NotNull(obj, nameof(obj));
			Code.AssertArgument(obj.DocumentDefinition == ExtractedData.DocumentDefinition, nameof(obj), "Object does not belong to the same DocumentDefinition");


			// Adding an object already attached to this data does nothing. Adding one attached to
			// another data throws.
			if (obj.IsAttached)
			{
				Code.AssertArgument(obj.ExtractedData == ExtractedData, nameof(obj), "Object is already attached to another ExtractedData");

				return;
			}

			// May assign a new Id to the caller's object even if the duplicate check below then
			// throws.
			var id = obj.EnsureId();
			if (_objectMap.ContainsKey(id))
				throw new InvalidOperationException($"Object with id {id} is already added");

			_objectMap.Add(id, obj);
			// Attaching makes Id read-only. It must happen before AddObjectValues so field lists
			// can resolve against this collection.
			obj.ExtractedData = ExtractedData;

			// extracted fields
			obj.Fields.AddObjectValues(this);
		}

		/// <summary>Add extracted objects. Inline version of calling <see cref="Add"/> for each of values of the <paramref name="itemList"/></summary>
		/// <param name="itemList">The collection of objects to add.</param>
		public void AddRange(IEnumerable<ExtractedObject> itemList)
		{
			foreach (var item in itemList)
				Add(item);
		}

		/// <summary>Check if the supplied object is contained in this collection</summary>
		public bool Contains(ExtractedObject obj)
		{
			Code.NotNull(obj, nameof(obj));
			if (!obj.IsAttached || obj.ExtractedData != ExtractedData)
				return false;

			if (!_objectMap.TryGetValue(obj.Id, out var itemToCheck))
				return false;

			return ReferenceEquals(obj, itemToCheck);
		}

		public IEnumerator<ExtractedObject> GetEnumerator() => _objectMap.Values.GetEnumerator();

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool ICollection<ExtractedObject>.IsReadOnly => false;

		/// <summary>Removes specified object from the collection</summary>
		/// <returns>Returns <see langword="true"/> if the supplied object was removed; otherwise returns <see langword="false"/></returns>
		public bool Remove(ExtractedObject obj)
		{
			Code.NotNull(obj, nameof(obj));
			if (!obj.IsAttached)
				return false;
			if (ExtractedData != obj.ExtractedData)
				return false;
			obj.ExtractedData = null;
			// Uses obj.Id, which still holds its attached value because detaching does not clear
			// it.
			Code.BugIf(!_objectMap.Remove(obj.Id), "Attached object is not found in id map");
			return true;

		}
		/// <summary>Removes all items</summary>
		public void Clear()
		{
			// Detaches every object before clearing, so none reports being attached to this data.
			foreach (var obj in _objectMap.Values)
				obj.ExtractedData = null;
			_objectMap.Clear();
		}

		void ICollection<ExtractedObject>.CopyTo(ExtractedObject[] array, int arrayIndex) => _objectMap.Values.CopyTo(array, arrayIndex);

		/// <summary>Try to get object by Id</summary>
		/// <returns>Returns <see langword="true"/> if an object with the specified Id exists; otherwise returns <see langword="false"/></returns>
		public bool TryGetValue(OID id, out ExtractedObject obj) => _objectMap.TryGetValue(id, out obj);
		/// <summary>Gets object by Id</summary>
		/// <exception cref="KeyNotFoundException">Specified id does not exist</exception>
		public ExtractedObject this[OID id] => _objectMap[id];

		/// <summary>
		/// The dictionary is a view over the live map, so Add and Remove need not call this.
		/// </summary>
		public void ResetCache() => _idDictionary = new Lazy<ReadOnlyDictionary<OID, ExtractedObject>>(
			() => new ReadOnlyDictionary<OID, ExtractedObject>(_objectMap));

		/// <summary>Determines whether this collection contains object with the specified id</summary>
		public bool ContainsKey(OID id) => _objectMap.ContainsKey(id);

		#region Equality implementation

		public bool Equals(ExtractedObjectsCollection other)
		{
			if (ReferenceEquals(this, other))
				return true;

			if (other is null)
				return false;

			// Unlike field-list equality, every object counts here. Collections must match exactly
			// by Id.
			if (Count != other.Count)
				return false;

			foreach (var item in IdDictionary.Values)
			{
				if (!other.TryGetValue(item.Id, out var otherItem))
					return false;

				if (item != otherItem)
					return false;
			}

			return true;
		}

		public override bool Equals(object obj) => obj is ExtractedObjectsCollection && Equals((ExtractedObjectsCollection) obj);
		public override int GetHashCode()
		{
			var hc = new HashCode();

			hc.Add(Count);
			// Ordered by Id with ordinal comparison, so the hash does not depend on map order.
			foreach (var item in IdDictionary.Values.OrderBy(x => x.Id))
				hc.Add(item);

			return hc.ToHashCode();
		}

		public static bool operator ==(ExtractedObjectsCollection o1, ExtractedObjectsCollection o2)
		{
			if (ReferenceEquals(o1, o2))
				return true;

			if ((o1 is null) || (o2 is null))
				return false;

			return o1.Equals(o2);
		}
		public static bool operator !=(ExtractedObjectsCollection o1, ExtractedObjectsCollection o2) => !(o1 == o2);

		#endregion

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
