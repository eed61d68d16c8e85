using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CodeJam;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{
	/// <summary>
	/// Contains extracted fields.
	/// </summary>
	[DebuggerDisplay("Field = {ConceptField.Name}, Type = {ConceptField.FieldType}, {DebuggerValue,nq}")]
	public sealed class ExtractedFieldList : IList<ExtractedField>, IEquatable<ExtractedFieldList>
	{
		#region Constructor

		/// <summary>
		/// Creates a new field list.
		/// </summary>
		/// <param name="conceptField">Concept field.</param>
		public ExtractedFieldList(ConceptField conceptField)
		{
			// The concept field decides which fields may be added and whether more than one is
			// allowed.
			ConceptField = conceptField;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Concept field.
		/// </summary>
		public ConceptField ConceptField { get; }

		/// <summary>
		/// Document definition is concept field are from.
		/// </summary>
		public DocumentDefinition DocumentDefinition => ConceptField.DocumentDefinition;

		/// <summary>
		/// Field type (inherited from <see cref="ConceptField"/>).
		/// </summary>
		public FieldType FieldType => ConceptField.FieldType;

		/// <summary>
		/// Extracted object the list is included into.
		/// </summary>
		public ExtractedObject ExtractedObject
		{
			get
			{
				var obj = _extractedObject;
				if (null == obj)
				{
					throw new InvalidOperationException("The field is not attached");
				}
				return obj;
			}

			internal set
			{
				// Null detaches. A non-null object is accepted only while the list is detached and
				// only if its concept owns this list's concept field.
				if (value != null)
				{
					Code.BugIf(_extractedObject != null, "Field list is attached twice");
					Code.BugIf(ConceptField.Concept != value.Concept, "Concept mismatch");
				}

				_extractedObject = value;
			}
		}

		/// <summary>
		/// Indicates whether the field is linked to extracted object.
		/// </summary>
		public bool IsLinked => null != _extractedObject;

		/// <summary>
		/// Indicates where the field is directly or indirectlu included into extracted data.
		/// </summary>
		public bool IsAttached => IsLinked && ExtractedObject.IsAttached;

		#endregion

		#region Internals

		/// <summary>
		/// Copies to collection all values with object (self) type.
		/// </summary>
		/// <param name="extractedObjects"></param>
		internal void AddObjectValues(ExtractedObjectsCollection extractedObjects)
		{
			// Only concept fields can hold object values; other types add nothing.
			if (ConceptField.FieldType != FieldType.Concept)
			{
				return; // not an object
			}
			foreach (var field in this)
			{
				field.AddObjectValue(extractedObjects);
			}
		}

		#endregion

		#region IList<ExtractedField>

		/// <summary>
		/// Gets or sets the extracted field at the specified index.
		/// </summary>
		/// <param name="index">A zero-based index of the extracted field to get or set.</param>
		/// <returns>The extracted field at the specified index.</returns>
		public ExtractedField this[int index]
		{
			get { return _list[index]; }
			
			set
			{
				// Replacing keeps Count unchanged, so no repeat check is needed. The new value is
				// validated before the slot changes, so a rejected value leaves the list intact.
				// The current occupant is linked, so putting the same instance back fails that
				// check.
				Code.ValidIndex(index, nameof(index), Count);
				CheckNewValue(value);

				var oldValue = _list[index];

				_list[index] = value;
				// The old field is detached only after its slot is replaced, and the new one is
				// linked last.
				oldValue.ExtractedFieldList = null;
				value.ExtractedFieldList = this;
			}
		}

		/// <summary>
		/// Adds an extracted field to the list.
		/// </summary>
		/// <param name="value">The extracted field to add to the list.</param>
		public void Add(ExtractedField value)
		{
			// The repeat check runs first, so a rejected add neither registers the object value nor
			// assigns an id; linking comes last.
			CheckRepeatedField();
			CheckNewValue(value);

			_list.Add(value);
			value.ExtractedFieldList = this;
		}

		/// <summary>
		/// Adds a range of extracted fields to the list.
		/// </summary>
		/// <param name="itemList">The list of extracted files to add to the list.</param>
		public void AddRange(IEnumerable<ExtractedField> itemList)
		{
			// Each item goes through Add, so a throw stops partway and leaves the earlier items in
			// the list.
			foreach (var item in itemList)
			{
				Add(item);
			}
		}

		/// <summary>
		/// Removes all extracted fields from the list.
		/// </summary>
		public void Clear()
		{
			foreach (var value in _list)
			{
				// Fields are detached before the list empties, so each can be added to another
				// list.
				value.ExtractedFieldList = null;
			}
			_list.Clear();
		}

		/// <summary>
		/// Gets a value indicating whether the list contains a specified extracted field.
		/// </summary>
		/// <param name="value">The extracted field whose presence in the extracted fields.list is to be determined.</param>
		/// <returns><c>true</c> if the element is in the list.</returns>
		public bool Contains(ExtractedField value)
		{
			return _list.Contains(value);
		}

		/// <summary>
		/// Copies the list to a one-dimensional array, starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">
		/// The one-dimensional array that is the destination of the elements copied from the List&lt;T&gt;.
		/// The array must have zero-based indexing.
		/// </param>
		/// <param name="arrayIndex">The zero-based index in the array at which copying begins.</param>
		public void CopyTo(ExtractedField[] array, int arrayIndex)
		{
			_list.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Returns an enumerator that iterates through the list.
		/// </summary>
		/// <returns>List enumerator.</returns>
		public IEnumerator<ExtractedField> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		/// <summary>
		/// Determines the index of a specific item in the list.
		/// </summary>
		/// <param name="value">The extracted field to locate in the list.</param>
		/// <returns>The index of item if found in the list; otherwise, -1.</returns>
		public int IndexOf(ExtractedField value)
		{
			return _list.IndexOf(value);
		}

		/// <summary>
		/// Inserts an extracted field to the list at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="value">The extracted field for insertation.</param>
		public void Insert(int index, ExtractedField value)
		{
			CheckRepeatedField();
			CheckNewValue(value);

			_list.Insert(index, value);
			value.ExtractedFieldList = this;
		}

		/// <summary>
		/// Removes the extracted field from the list.
		/// </summary>
		/// <param name="item">Extracted fieldto remove from the list.</param>
		/// <returns><c>true</c> if the extracted field was removed sucessfuly.</returns>
		public bool Remove(ExtractedField item)
		{
			// Because IndexOf matches by equality, this can remove and detach an equal field other
			// than item itself.
			var index = IndexOf(item);

			if (index < 0)
			{
				return false; // EARLY EXIT: not found
			}

			this.RemoveAt(index);

			return true;
		}

		/// <summary>
		/// Removes the extracted field at the specified index from the list.
		/// </summary>
		/// <param name="index">The zero-based index of the extracted field to remove.</param>
		public void RemoveAt(int index)
		{
			// The back-reference is cleared before removal so the field can join another list.
			_list[index].ExtractedFieldList = null;
			_list.RemoveAt(index);
		}

		/// <summary>
		/// Gets the number of extracted fields actually contained in the list.
		/// </summary>
		public int Count => _list.Count;


		/// <summary>
		/// Checks that the every field is valid.
		/// </summary>
		/// <param name="repair">
		/// If <c>false</c>, throws exception if a field is not valid;
		/// otherwise removes invalid fields.
		/// </param>
		public void CheckValid(bool repair = false)
		{
			// Without repair, the first invalid field throws. With repair, only
			// InvalidOperationException marks a field invalid, and the walk runs backwards so each
			// removal does not shift indexes still to be visited.
			if (!repair)
			{
				foreach (var field in this)
				{
					field.CheckValid();
				}
			}
			else
			{
				for (int i = Count - 1; i >= 0; --i)
				{
					try
					{
						this[i].CheckValid();
					}
					catch (InvalidOperationException)
					{
						RemoveAt(i);
					}
				}
			}
		}

		#endregion

		#region Private methods

		private void CheckNewValue(ExtractedField value)
		{
			Code.NotNull(value, nameof(value));
			Code.AssertArgument(value.ConceptField == ConceptField, nameof(value), "Can not add value from different concept field");
			Code.AssertArgument(!value.IsLinked, nameof(value), "Value is already linked");

			// When the list is attached, the field's object value joins the extracted data,
			// keeping references inside the data set.
			if (IsAttached)
			{
				value.AddObjectValue(ExtractedObject.ExtractedData.ExtractedObjects);
			}

			// The id is assigned before linking because the Id setter refuses once the field is
			// linked.
			value.EnsureId();
		}

		private void CheckRepeatedField()
		{
			// A non-repeatable field holds at most one value: the first add passes at Count 0, a
			// second throws.
			Code.AssertState(Count == 0 || ConceptField.IsRepeatable, "Can not add multiple values to non-repeating field");
		}

		#endregion

		#region Equality

		public bool Equals(ExtractedFieldList other)
		{
			if (ReferenceEquals(this, other))
			{
				return true; // EARLY EXIT: the same object
			}
			if (null == other)
			{
				return false;
			}
			if (Count != other.Count)
			{
				return false;
			}

			// Lists are equal only when they hold equal fields in the same positions.
			for (int i = 0; i < Count; ++i)
			{
				if (this[i] != other[i])
				{
					return false;
				}
			}

			return true;
		}

		public override bool Equals(object obj)
		{
			var other = obj as ExtractedFieldList;
			return null != other && Equals(other);
		}

		public override int GetHashCode()
		{
			var hash = new System.HashCode();
			// Count is hashed first, then each field in order, matching the order-sensitive
			// Equals.
			hash.Add(Count);
			foreach (var field in this)
			{
				hash.Add(field);
			}
			return hash.ToHashCode();
		}

		public static bool operator ==(ExtractedFieldList o1, ExtractedFieldList o2)
		{
			if (ReferenceEquals(o1, o2))
			{
				return true;
			}
			if (null == o1 || null == o2)
			{
				return false;
			}

			return o1.Equals(o2);
		}

		public static bool operator !=(ExtractedFieldList o1, ExtractedFieldList o2)
		{
			return !(o1 == o2);
		}

		#endregion

		#region Private fields

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ExtractedObject _extractedObject;

		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		private readonly List<ExtractedField> _list = new List<ExtractedField>();

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool ICollection<ExtractedField>.IsReadOnly => false;

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		#endregion

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string DebuggerValue
		{
			get
			{
				if (ConceptField.IsRepeatable)
				{
					return string.Format("Count = {0}", Count);
				}
				else if (0 == Count)
				{
					return "Value = null";
				}
				else
				{
					return $"Value = {this[0].DebuggerValue}";
				}
			}
		}
	}
}
