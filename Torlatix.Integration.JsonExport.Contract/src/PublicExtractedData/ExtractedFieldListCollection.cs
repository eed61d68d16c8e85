using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON;
using CodeJam;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{
	/// <summary>Ordered collection of fields with the same <see cref="ConceptField"/></summary>
	[DebuggerDisplay("Count = {Count}")]
	public sealed class ExtractedFieldListCollection : ICollection<ExtractedFieldList>, IEquatable<ExtractedFieldListCollection>
	{
		/// <summary>
		/// Holds at most one list per concept field id. Dictionary order carries no meaning;
		/// ordered views come from the lazy snapshot built in ResetCache.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly Dictionary<OID, ExtractedFieldList> _fieldMap = new Dictionary<OID, ExtractedFieldList>();

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Lazy<ReadOnlyDictionary<OID, ExtractedFieldList>> _idDictionary;
		/// <summary>
		/// Snapshot copy of the lists in concept-field order. Every add or remove must call
		/// ResetCache, or this view goes stale.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Lazy<ReadOnlyCollection<ExtractedFieldList>> _sortedFieldLists;

		internal ExtractedFieldListCollection(ExtractedObject extractedObject)
		{
			ExtractedObject = extractedObject;

			// Must run before any cached property is read, because both Lazy fields start out
			// null.
			ResetCache();
		}

		/// <summary>Gets owner of this collection</summary>
		public ExtractedObject ExtractedObject { get; }
		/// <summary>Gets concept of the <see cref="ExtractedObject"/></summary>
		public Concept Concept => ExtractedObject.Concept;
		/// <summary>Gets <see cref="DocumentDefinition"/> of the <see cref="Concept"/> of this collection</summary>
		public DocumentDefinition DocumentDefinition => Concept.DocumentDefinition;

		/// <summary>Gets the number of field lists with (name, value) pair for each <see cref="ConceptField"/> of the <see cref="Concept"/></summary>
		public int Count => _fieldMap.Count;

		/// <summary>Gets the field list with the specified id. If absent returns <see langword="null"/></summary>
		/// <param name="id">The field id to get.</param>
		/// <param name="extractedField">Extracted value.</param>
		public bool TryGetValue(OID id, out ExtractedFieldList extractedField) => _fieldMap.TryGetValue(id, out extractedField);

		/// <summary>Gets the field list with the specified id.</summary>
		/// <param name="conceptField">The concept field whose field list to get.</param>
		/// <param name="extractedField">Extracted value.</param>
		public bool TryGetValue(ConceptField conceptField, out ExtractedFieldList extractedField)
		{
			Code.NotNull(conceptField, nameof(conceptField));
			// Only the concept is compared here. The indexer taking a ConceptField also requires
			// the field to be attached.
			Code.AssertArgument(conceptField.Concept == Concept, nameof(conceptField), "Can not get field list from other concept");

			return TryGetValue(conceptField.Id, out extractedField);
		}

		/// <summary>Gets the field list with the specified field name</summary>
		/// <param name="name">The field name to get.</param>
		/// <param name="extractedField">Extracted value.</param>
		public bool TryGetValue(string name, out ExtractedFieldList extractedField)
		{
			if (!ExtractedObject.Concept.Fields.TryGetValue(name, out var conceptField))
			{
				extractedField = null;
				return false;
			}

			return TryGetValue(conceptField, out extractedField);
		}

		#region Getting ExtractedFieldList

		/// <summary>Gets the field list with the specified id. If absent returns <see langword="null"/></summary>
		/// <param name="id">The field id to get.</param>
		public ExtractedFieldList this[OID id]
		{
			get
			{
				if (_fieldMap.TryGetValue(id, out var fieldList))
					return fieldList;

				// ensure concept contains specified id otherwise an exception is thrown
				_ = ExtractedObject.Concept.Fields[id];

				// The id exists in the concept but has no list yet. An unknown id has already
				// thrown on the line above.
				return null;
			}
		}

		/// <summary>Gets the field list of the specified field. If absent returns <see langword="null"/></summary>
		/// <param name="conceptField">The concept field whose field list to get.</param>
		public ExtractedFieldList this[ConceptField conceptField]
		{
			get
			{
				Code.NotNull(conceptField, nameof(conceptField));
				// Requires an attached field of this object's concept. A missing list yields null,
				// not an exception.
				Code.AssertArgument(conceptField.IsAttached && conceptField.Concept == ExtractedObject.Concept, nameof(conceptField), "Field from another concept");

				if (!_fieldMap.TryGetValue(conceptField.Id, out var fieldList))
					fieldList = null;

				return fieldList;
			}
		}

		/// <summary>Gets the field list with the specified field name. If absent returns <see langword="null"/></summary>
		/// <param name="name">The field name to get.</param>
		/// <exception cref="KeyNotFoundException">Specified field name does not exist</exception>
		public ExtractedFieldList this[string name] => this[ExtractedObject.Concept.Fields[name]];

		#endregion

		#region Adding

		/// <summary>Add field list.</summary>
		/// <param name="fieldList">The field list to add.</param>
		public void Add(ExtractedFieldList fieldList)
		{
			Code.NotNull(fieldList, nameof(fieldList));
			Code.AssertArgument(fieldList.ConceptField.Concept == Concept, nameof(fieldList), "Can not add field list from other concept");
			// A list can belong to only one object. AddFieldList links it by setting its
			// ExtractedObject.
			Code.AssertArgument(!fieldList.IsLinked, nameof(fieldList), "Field list is already linked");

			var fieldId = fieldList.ConceptField.Id;
			// A duplicate field id throws instead of replacing the existing list.
			Code.AssertState(!_fieldMap.ContainsKey(fieldId), $"Object already contains '{fieldList.ConceptField.Name}' field");

			AddFieldList(fieldList);
		}

		/// <summary>Add field list range. Inline version of calling <see cref="Add"/> for each of values of the <paramref name="itemList"/></summary>
		/// <param name="itemList">The field list to add.</param>
		public void AddRange(IEnumerable<ExtractedFieldList> itemList)
		{
			// Not atomic: items added before a failing one stay in the collection.
			foreach (var item in itemList)
				Add(item);
		}

		void AddFieldList(ExtractedFieldList fieldList)
		{
			// Object values are resolved only when the owner is attached. Otherwise they are
			// resolved later, through AddObjectValues, when the owner is added to
			// ExtractedObjectsCollection.
			if (ExtractedObject.IsAttached)
				fieldList.AddObjectValues(ExtractedObject.ExtractedData.ExtractedObjects);

			ResetCache();
			_fieldMap[fieldList.ConceptField.Id] = fieldList;
			// Remove and Contains match on this owner reference, so it must be set for every
			// stored list.
			fieldList.ExtractedObject = ExtractedObject;
		}

		/// <summary>Gets the field list with the specified field id. Creates an empty <see cref="ExtractedFieldList"/> if required</summary>
		/// <param name="conceptField">The concept field whose field list to get.</param>
		public ExtractedFieldList GetOrCreate(ConceptField conceptField)
		{
			if (!TryGetValue(conceptField, out var fieldList))
			{
				// A fresh list is never linked or duplicated, so Add's checks are skipped. The
				// ConceptField overload of TryGetValue has already checked the concept.
				fieldList = new ExtractedFieldList(conceptField);
				AddFieldList(fieldList);
			}

			return fieldList;
		}

		/// <summary>Gets the field list with the specified field id. Creates an empty <see cref="ExtractedFieldList"/> if required</summary>
		/// <param name="id">The field id to get.</param>
		public ExtractedFieldList GetOrCreate(OID id)
		{
			if (!TryGetValue(id, out var fieldList))
			{
				// The Concept.Fields indexer throws when the id is not in the concept, so unknown
				// ids never create lists.
				fieldList = new ExtractedFieldList(Concept.Fields[id]);
				AddFieldList(fieldList);
			}

			return fieldList;
		}

		/// <summary>Gets the field list with the specified field name. Creates an empty <see cref="ExtractedFieldList"/> if required</summary>
		/// <param name="name">The field name to get.</param>
		/// <exception cref="KeyNotFoundException">Specified field name does not exist</exception>
		public ExtractedFieldList GetOrCreate(string name) => GetOrCreate(ExtractedObject.Concept.Fields[name]);

		#endregion

		#region Removing

		/// <summary>Removes all items</summary>
		public void Clear()
		{
			ResetCache();
			// Unlinks every list before the map is emptied, so none still points at this owner.
			foreach (var fieldList in _fieldMap.Values)
				fieldList.ExtractedObject = null;
			_fieldMap.Clear();
		}

		/// <summary>Removes specified field list from the collection</summary>
		/// <returns>Returns <see langword="true"/> if the supplied field was removed; otherwise returns <see langword="false"/></returns>
		public bool Remove(ExtractedFieldList field)
		{
			Code.NotNull(field, nameof(field));
			// Succeeds only for the exact instance stored. An equal list that is a different
			// instance returns false and leaves the collection unchanged.
			if (!field.IsLinked || !ReferenceEquals(field.ExtractedObject, ExtractedObject))
				return false;

			var fieldId = field.ConceptField.Id;
			if (!_fieldMap.TryGetValue(fieldId, out var fieldList))
				return false;

			if (!ReferenceEquals(field, fieldList))
				return false;

			_fieldMap.Remove(fieldId);
			ResetCache();

			field.ExtractedObject = null;
			return true;
		}

		#endregion

		#region Contains

		/// <summary>Check if the supplied field is contained in this collection</summary>
		public bool Contains(ExtractedFieldList field)
		{
			Code.NotNull(field, nameof(field));
			if (!field.IsLinked || !ReferenceEquals(field.ExtractedObject, ExtractedObject))
				return false;

			if (!_fieldMap.TryGetValue(field.ConceptField.Id, out var fieldList))
				return false;

			return ReferenceEquals(field, fieldList);
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool ICollection<ExtractedFieldList>.IsReadOnly => false;

		/// <summary>Determines whether this collection contains field with the specified id</summary>
		public bool ContainsKey(OID fieldId) => _fieldMap.ContainsKey(fieldId);

		/// <summary>Determines whether this collection contains extracted field with the specified conceptField</summary>
		public bool ContainsKey(ConceptField conceptField)
			=> TryGetValue(conceptField, out _);

		/// <summary>Determines whether this collection contains extracted field with the specified name</summary>
		public bool ContainsKey(string name)
			=> TryGetValue(name, out _);

		#endregion

		#region Sorted enumerator

		/// <summary>Gets sorted list of fields with values, sorted according to <see cref="ConceptField"/> sorting order</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public ReadOnlyCollection<ExtractedFieldList> SortedList => _sortedFieldLists.Value;

		/// <summary>Gets unsorted collections of <see cref="ExtractedFieldList"/></summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ICollection<ExtractedFieldList> UnsortedList => _fieldMap.Values;

		#endregion

		#region Deprecated API

		/// <summary>Add field.</summary>
		/// <param name="field">The field list to add.</param>
		public void Add(ExtractedField field)
		{
			Code.NotNull(field, nameof(field));
			GetOrCreate(field.ConceptField).Add(field);
		}

		/// <summary>Add field range. Inline version of calling <see cref="Add"/> for each of values of the <paramref name="itemList"/></summary>
		/// <param name="itemList">The field list to add.</param>
		public void AddRange(IEnumerable<ExtractedField> itemList)
		{
			foreach (var item in itemList)
				Add(item);
		}

		/// <summary>Collection API for single-valued extracted fields</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public SingleFieldAccessor Single => new SingleFieldAccessor(this);

		/// <summary>Gets the read-only collection of field lists with (name, value) contained in this collection</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ReadOnlyDictionary<OID, ExtractedFieldList> IdDictionary => _idDictionary.Value;

		/// <summary>Copies all <see cref="ExtractedFieldList"/> elements to the <paramref name="array"/> starting at the specified <paramref name="arrayIndex"/></summary>
		/// <param name="array">Target array</param>
		/// <param name="arrayIndex">Starting array index to write</param>
		public void CopyTo(ExtractedFieldList[] array, int arrayIndex) => SortedList.CopyTo(array, arrayIndex);

		/// <summary>Returns an enumerator that iterates through the collection.</summary>
		/// <returns>An enumerator that can be used to iterate through the collection.</returns>
		public IEnumerator<ExtractedFieldList> GetEnumerator() => SortedList.GetEnumerator();

		/// <summary>Removes all empty extracted fields. Actual only for operations on attached fields</summary>
		/// <returns><see langword="true"/> if some of the empty fields were removed, otherwise <see langword="false"/></returns>
		public bool RemoveEmpty()
		{
			// Empty lists are gathered first because removing from the dictionary while
			// enumerating its values would throw.
			List<ExtractedFieldList> emptyFieldLists = null;
			foreach (var fieldList in UnsortedList)
			{
				if (fieldList.Count <= 0)
				{
					emptyFieldLists ??= new List<ExtractedFieldList>();
					emptyFieldLists.Add(fieldList);
				}
			}
			if (emptyFieldLists == null)
				return false;

			foreach (var fieldList in emptyFieldLists)
				Remove(fieldList);

			return true;
		}

		/// <summary>
		/// Empty field lists are ignored on both sides. A collection holding only an empty list for
		/// field B equals one with no list for B.
		/// </summary>
		public bool Equals(ExtractedFieldListCollection other)
		{
			if (ReferenceEquals(this, other))
				return true;

			if (other is null)
				return false;

			var count = 0;
			foreach (var fieldList in UnsortedList)
			{
				if (fieldList.Count == 0)
					continue;

				if (!other.TryGetValue(fieldList.ConceptField.Id, out var otherFieldList))
					return false;

				if (fieldList != otherFieldList)
					return false;

				count++;
			}

			// ensure other does not contain fields with values which does not present in self
			if (count < other.Count)
			{
				var otherCount = 0;

				foreach (var otherFieldList in other.UnsortedList)
				{
					if (otherFieldList.Count == 0)
						continue;

					otherCount++;
					if (otherCount > count)
						return false;
				}
			}

			return true;
		}

		public override bool Equals(object obj)
			=> obj is ExtractedFieldListCollection other && Equals(other);
		public override int GetHashCode()
		{
			var hc = new HashCode();

			// Uses sorted order so the hash does not depend on dictionary order. Empty lists are
			// skipped, as in Equals.
			foreach (var fieldList in SortedList)
			{
				if (fieldList.Count > 0)
					hc.Add(fieldList);
			}

			return hc.ToHashCode();
		}

		public static bool operator ==(ExtractedFieldListCollection o1, ExtractedFieldListCollection o2)
		{
			if (ReferenceEquals(o1, o2))
				return true;

			if ((o1 is null) || (o2 is null))
				return false;

			return o1.Equals(o2);
		}
		public static bool operator !=(ExtractedFieldListCollection o1, ExtractedFieldListCollection o2) => !(o1 == o2);

		/// <summary>
		/// Called when the owning object is attached, to resolve object values in lists added while
		/// it was detached.
		/// </summary>
		internal void AddObjectValues(ExtractedObjectsCollection extractedObjects)
		{
			foreach (var fieldList in UnsortedList)
				fieldList.AddObjectValues(extractedObjects);
		}

		#endregion

		#region Private methods

		void ResetCache()
		{
			_idDictionary = new Lazy<ReadOnlyDictionary<OID, ExtractedFieldList>>(() => new ReadOnlyDictionary<OID, ExtractedFieldList>(_fieldMap));
			// Both factories read _fieldMap only on first access after a reset. The sorted list is
			// a copy ordered by FieldComparer.
			_sortedFieldLists = new Lazy<ReadOnlyCollection<ExtractedFieldList>>(() => _fieldMap.Values.OrderBy(f => f.ConceptField, ConceptFieldsCollection.FieldComparer.Instance).ToList().AsReadOnly());
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		#endregion

		/// <summary>Accessor for single-valued extracted fields</summary>
		public struct SingleFieldAccessor
		{
			readonly ExtractedFieldListCollection _collection;

			internal SingleFieldAccessor(ExtractedFieldListCollection collection)
			{
				_collection = collection;
			}

			/// <summary>Gets or sets the single value of the specified field</summary>
			/// <param name="conceptField">The non-repeatable concept field.</param>
			public ExtractedField this[ConceptField conceptField]
			{
				get
				{
					Code.NotNull(conceptField, nameof(conceptField));
					// Repeatable fields are rejected because this API exposes only the first
					// value.
					Code.AssertArgument(!conceptField.IsRepeatable, nameof(conceptField), "Field {0} is repeatable", conceptField.Name);

					var fieldList = _collection[conceptField];
					if (fieldList is null || fieldList.Count == 0)
						return null;

					return fieldList[0];
				}
				set
				{
					Code.NotNull(conceptField, nameof(conceptField));
					Code.AssertArgument(!conceptField.IsRepeatable, nameof(conceptField), "Field {0} is repeatable", conceptField.Name);

					if (!(value is null))
					{
						var fieldList = _collection.GetOrCreate(conceptField);
						if (fieldList.Count > 0)
							fieldList[0] = value;
						else
							fieldList.Add(value);
						return;
					}

					// Null empties the list but keeps it in the collection, so Count still
					// includes it until RemoveEmpty runs.
					var existing = _collection[conceptField];
					if (!(existing is null))
						existing.Clear();
				}
			}

			/// <summary>Gets or sets the single value of the field with the specified id</summary>
			/// <param name="id">The field id.</param>
			public ExtractedField this[OID id]
			{
				get => this[_collection.ExtractedObject.Concept.Fields[id]];
				set => this[_collection.ExtractedObject.Concept.Fields[id]] = value;
			}

			/// <summary>Gets or sets the single value of the field with the specified name</summary>
			/// <param name="name">The field name.</param>
			public ExtractedField this[string name]
			{
				get => this[_collection.ExtractedObject.Concept.Fields[name]];
				set => this[_collection.ExtractedObject.Concept.Fields[name]] = value;
			}

			/// <summary>Sets the single value of the field's concept field</summary>
			/// <param name="field">The field to set.</param>
			public void Set(ExtractedField field)
			{
				Code.NotNull(field, nameof(field));
				// Same rule as the setter: a non-repeatable field, with element 0 replaced or
				// added.
				Code.AssertArgument(!field.ConceptField.IsRepeatable, nameof(field), "Field {0} is repeatable", field.ConceptField.Name);

				var fieldList = _collection.GetOrCreate(field.ConceptField);
				if (fieldList.Count > 0)
				{
					fieldList[0] = field;
					return;
				}

				fieldList.Add(field);
			}
		}
	}
}
