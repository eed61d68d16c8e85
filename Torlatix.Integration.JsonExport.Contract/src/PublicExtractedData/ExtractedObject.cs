using System;
using System.Diagnostics;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON;
using CodeJam;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{/// <summary>Extracted data instance</summary>
	[DebuggerDisplay("Concept = {string.IsNullOrEmpty(Concept.Name) ? Concept.Id.Value : Concept.Name}, Fields = {Fields.Count}")]
	public sealed class ExtractedObject : IEquatable<ExtractedObject>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ExtractedData _extractedData;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		OID _id;

		public AnnotationsCollection Annotations { get; } = new AnnotationsCollection();

		/// <summary>Creates instance of <see cref="ExtractedObject"/> for specified <paramref name="concept"/></summary>
		public ExtractedObject(Concept concept)
		{
			Code.NotNull(concept, nameof(concept));

			Concept = concept;
			Fields = new ExtractedFieldListCollection(this);
		}

		/// <summary>Gets concept of the data instance</summary>
		public Concept Concept { get; }
		/// <summary>Gets DocumentDefinition of the data instance</summary>
		public DocumentDefinition DocumentDefinition => Concept.DocumentDefinition;

		/// <summary>Gets <see cref="ExtractedData"/> if this object</summary>
		/// <exception cref="InvalidOperationException">Object is not attached to <see cref="ExtractedData"/></exception>
		public ExtractedData ExtractedData
		{
			// Throws while detached. Test IsAttached first when either state is possible.
			get => _extractedData ?? throw new InvalidOperationException("The object is not attached");
			internal set
			{
				if (value != null)
				{
					// Only the owning collection sets this. Attaching an object that is already
					// attached, or attaching it to data of another DocumentDefinition, is reported
					// as a bug.
					Code.BugIf(_extractedData != null, "Object is attached twice");
					Code.BugIf(DocumentDefinition != value.DocumentDefinition, "Concept mismatch");
				}
				_extractedData = value;
			}
		}

		/// <summary>Gets identifier of this extracted object</summary>
		public OID Id
		{
			get => _id;
			set
			{
				// ExtractedObjectsCollection keys its map by Id, and Remove looks the object up by
				// the current Id. Changing Id while attached would orphan the map entry.
				Code.AssertState(!IsAttached, "Can not set Id for attached field.");

				_id = value;
			}
		}

		/// <summary>Ensures that the <see cref="Id"/> is set to some value</summary>
		public OID EnsureId()
		{
			// Assigns a new GUID-based id only when Id is empty. An existing id is kept.
			if (Id == OID.Empty)
				Id = OID.NewOID();

			return Id;
		}

		/// <summary>Gets mapping id => <see cref="ExtractedFieldList"/></summary>
		public ExtractedFieldListCollection Fields { get; }

		/// <summary>Removed this <see cref="ExtractedObject"/> from ExtractedData.ExtractedObjects collection, if it is attached.</summary>
		public bool Remove()
		{
			if (!IsAttached)
				return false;

			ExtractedData.ExtractedObjects.Remove(this);
			return true;
		}

		/// <summary>Check validity of this <see cref="ExtractedObject"/> according to concept information.</summary>
		/// <param name="repair">Repair invalid confirmation flags</param>
		public void CheckValid(bool repair = false)
		{
			foreach (var fieldList in Fields)
				fieldList.CheckValid(repair);

			// Empty lists are removed only after every list has been checked and repaired.
			if (repair)
				Fields.RemoveEmpty();
		}

		/// <summary>Gets value indicating whether the extracted object (is attached to the <see cref="ExtractedData"/> </summary>
		public bool IsAttached => _extractedData != null;

		#region Equality implementation

		public bool Equals(ExtractedObject other)
		{
			if (ReferenceEquals(this, other))
				return true;
			if (other is null)
				return false;

			if (Id != other.Id)
				return false;
			// Concepts are compared by Id, not by reference. Field equality ignores empty field
			// lists.
			if (Concept.Id != other.Concept.Id)
				return false;
			if (Annotations != other.Annotations)
				return false;
			if (Fields != other.Fields)
				return false;

			return true;
		}

		public override bool Equals(object obj) => obj is ExtractedObject && Equals((ExtractedObject) obj);
		public override int GetHashCode() => HashCode.Combine(Id, Concept.Id, Annotations, Fields);

		public static bool operator ==(ExtractedObject o1, ExtractedObject o2)
		{
			if (ReferenceEquals(o1, o2))
				return true;

			if ((o1 is null) || (o2 is null))
				return false;

			return o1.Equals(o2);
		}
		public static bool operator !=(ExtractedObject o1, ExtractedObject o2) => !(o1 == o2);

		#endregion

		/// <summary>Creates a copy of the object. Copies Id, Annotations and Fields of this object to the new one</summary>
		/// <param name="targetConcept">Target concept to use, if any</param>
		/// <param name="targetData">Target extracted data to use, if any</param>
		public ExtractedObject Clone(Concept targetConcept = null, ExtractedData targetData = null)
		{
			// The Id is copied. Cloning into the ExtractedData that already holds the source makes
			// the Add below throw for a duplicate id.
			var result = new ExtractedObject(targetConcept ?? Concept) { Id = Id };
			// Attaches before any fields are added, so AddFieldList resolves object values against
			// targetData.
			targetData?.ExtractedObjects.Add(result);

			foreach (var sourceFieldList in Fields.SortedList)
			{
				// Empty lists are not copied.
				if (sourceFieldList.Count == 0)
					continue;

				// Looked up by id, so targetConcept must define the same field ids or this throws.
				var fieldList = result.Fields.GetOrCreate(sourceFieldList.ConceptField.Id);

				foreach (var sourceField in sourceFieldList)
					fieldList.Add(sourceField.Clone(result, targetData));
			}

			foreach (var annotation in Annotations)
				result.Annotations.Add(annotation.Clone());
			return result;
		}
	}
}
