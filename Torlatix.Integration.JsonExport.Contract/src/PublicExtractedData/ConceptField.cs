using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CodeJam;
using JetBrains.Annotations;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{
	/// <summary>
	/// A field of a concept. Enum fields list their values in EnumValues; concept fields name the
	/// concepts of their values in ValueConceptIds.
	/// </summary>
	[PublicAPI]
	[DebuggerDisplay("Name = {Name}, Type = {FieldType}, Cardinality = {Cardinality}")]
	public sealed class ConceptField : IEquatable<ConceptField>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private OID _id;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _name;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private FieldType _fieldType;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private FieldCardinalityType _cardinality;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _hidden;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IList<EnumValue> _enumValues = new List<EnumValue>();

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IList<OID> _valueConceptIds = new List<OID>();

		public OID Id
		{
			get => _id;
			set
			{
				// ConceptFieldsCollection keys its map by Id, so it is fixed while attached.
				Code.AssertState(!IsAttached, "Can not set Id for attached field.");
				_id = value;
			}
		}

		public string Name
		{
			get => _name;
			set
			{
				DocumentDefinition.CheckFieldName(value);
				CheckReadOnly();
				_name = value;
				// The owner's sorted list and name map depend on the name.
				if (IsAttached)
					Concept.Fields.ResetCache();
			}
		}

		public FieldType FieldType
		{
			get => _fieldType;
			set
			{
				CheckReadOnly();
				_fieldType = value;
			}
		}

		public FieldCardinalityType Cardinality
		{
			get => _cardinality;
			set
			{
				CheckReadOnly();
				_cardinality = value;
			}
		}

		public bool IsRepeatable => Cardinality == FieldCardinalityType.Repeatable || Cardinality == FieldCardinalityType.RequiredRepeatable;

		public bool Hidden
		{
			get => _hidden;
			set
			{
				CheckReadOnly();
				_hidden = value;
			}
		}

		/// <summary>Set by ConceptFieldsCollection on Add and cleared on Remove</summary>
		public Concept Concept { get; internal set; }

		public bool IsAttached => Concept != null;

		public DocumentDefinition DocumentDefinition => Concept?.DocumentDefinition;

		/// <summary>Values of an enum field; null is kept as an empty list</summary>
		public IList<EnumValue> EnumValues
		{
			get => _enumValues;
			set
			{
				CheckReadOnly();
				_enumValues = value ?? new List<EnumValue>();
			}
		}

		/// <summary>Ids of the concepts a concept field's objects may have; null is kept as an empty list</summary>
		public IList<OID> ValueConceptIds
		{
			get => _valueConceptIds;
			set
			{
				CheckReadOnly();
				_valueConceptIds = value ?? new List<OID>();
			}
		}

		/// <summary>The concepts of ValueConceptIds found in the definition, or null while the field is not in one</summary>
		public IReadOnlyList<Concept> ValueConcepts
		{
			get
			{
				var concepts = DocumentDefinition?.Concepts;
				if (concepts == null)
					return null;
				return ValueConceptIds.Where(concepts.ContainsKey).Select(id => concepts[id]).ToList();
			}
		}

		/// <summary>Gets the value concept id when there is exactly one, otherwise null</summary>
		public OID? GetImpliedValueConceptId() => ValueConceptIds.Count == 1 ? ValueConceptIds[0] : (OID?) null;

		public EnumValue? FindEnumValueById(OID id)
		{
			foreach (var value in EnumValues)
			{
				if (value.Id == id)
					return value;
			}
			return null;
		}

		/// <summary>
		/// A value concept id must name a concept of the definition, or the field can not be
		/// written; repair drops such ids.
		/// </summary>
		public void CheckValid(bool repair = false)
		{
			var concepts = DocumentDefinition?.Concepts;
			if (concepts == null || ValueConceptIds.All(concepts.ContainsKey))
				return;
			if (!repair)
				throw new InvalidOperationException($"Field {Name} refers to a concept that is not in the data structure");
			ValueConceptIds = ValueConceptIds.Where(concepts.ContainsKey).ToList();
		}

		/// <summary>Creates a detached copy with copies of the value lists</summary>
		public ConceptField Clone()
		{
			return new ConceptField
			{
				_id = _id,
				_name = _name,
				_fieldType = _fieldType,
				_cardinality = _cardinality,
				_hidden = _hidden,
				_enumValues = new List<EnumValue>(_enumValues),
				_valueConceptIds = new List<OID>(_valueConceptIds),
			};
		}

		private void CheckReadOnly()
		{
			if (IsAttached)
				Concept.CheckReadOnly();
		}

		#region Equality

		/// <summary>
		/// Enum values compare in order; value concept ids compare as a set, since the writer
		/// puts newly defined concepts before ones already written.
		/// </summary>
		public bool Equals(ConceptField other)
		{
			if (ReferenceEquals(this, other))
				return true;
			if (other is null)
				return false;
			return Id == other.Id && Name == other.Name && FieldType == other.FieldType
				&& Cardinality == other.Cardinality && Hidden == other.Hidden
				&& EnumValues.SequenceEqual(other.EnumValues)
				&& new HashSet<OID>(ValueConceptIds).SetEquals(other.ValueConceptIds);
		}

		public override bool Equals(object obj) => obj is ConceptField other && Equals(other);
		public override int GetHashCode() => HashCode.Combine(Id, Name, FieldType, Cardinality, Hidden, EnumValues.Count);

		public static bool operator ==(ConceptField o1, ConceptField o2)
		{
			if (ReferenceEquals(o1, o2))
				return true;
			if ((o1 is null) || (o2 is null))
				return false;
			return o1.Equals(o2);
		}

		public static bool operator !=(ConceptField o1, ConceptField o2) => !(o1 == o2);

		#endregion
	}
}
