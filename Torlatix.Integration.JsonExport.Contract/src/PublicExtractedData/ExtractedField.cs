using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using CodeJam;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{
	/// <summary>
	/// Represents a concept field.
	/// </summary>
	[DebuggerDisplay("Field = {ConceptField.Name}, Type = {FieldType}, Value = {DebuggerValue,nq}")]
	public sealed class ExtractedField : IEquatable<ExtractedField>
	{
		#region Constructor

		/// <summary>
		/// Creates a new field.
		/// </summary>
		/// <param name="conceptField">A concept field.</param>
		public ExtractedField(ConceptField conceptField)
		{
			// The concept field never changes; type, document definition and allowed values all
			// come from it.
			ConceptField = conceptField;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// List of field annotations (visual verification).
		/// </summary>
		public AnnotationsCollection Annotations { get; } = new AnnotationsCollection();

		/// <summary>
		/// Concept field.
		/// </summary>
		public ConceptField ConceptField { get; }

		/// <summary>
		/// Document definition is concept field are from.
		/// </summary>
		public DocumentDefinition DocumentDefinition => ConceptField.DocumentDefinition;

		/// <summary>
		/// List, the field is included into.
		/// </summary>
		public ExtractedFieldList ExtractedFieldList
		{
			get
			{
				var list = _extractedFieldList;
				if (list == null)
				{
					throw new InvalidOperationException("The field is not attached");
				}
				return list;
			}

			internal set
			{
				// Only the owning list assigns this. Null detaches; a non-null list is accepted
				// only while the field is detached and only with the same concept field, so a
				// field sits in at most one list.
				if (value != null)
				{
					Code.BugIf(_extractedFieldList != null, "Field is attached twice");
					Code.BugIf(ConceptField != value.ConceptField, "Concept field mismatch");
				}

				_extractedFieldList = value;
			}
		}

		/// <summary>
		/// Indicates whether the field is linked to field list.
		/// </summary>
		public bool IsLinked => null != _extractedFieldList;

		/// <summary>
		/// Extracted object the list is included into.
		/// </summary>
		public ExtractedObject ExtractedObject => ExtractedFieldList.ExtractedObject;

		/// <summary>
		/// Extracted data the field is included into.
		/// </summary>
		public ExtractedData ExtractedData => ExtractedObject.ExtractedData;

		/// <summary>
		/// Indicates where the field is directly or indirectly included into extracted data.
		/// </summary>
		public bool IsAttached => IsLinked && ExtractedFieldList.IsAttached;

		/// <summary>
		/// Element id.
		/// </summary>
		public OID Id
		{
			get { return _id; }
			set
			{
				// Ids change only while detached. A list assigns a missing id before linking, so a
				// field added through a list always has one.
				Code.AssertState(!IsLinked, "Can not set Id for linked field.");
				_id = value;
			}
		}

		/// <summary>
		/// Ensures id is set for this element.
		/// </summary>
		public void EnsureId()
		{
			// OID.Empty marks a missing id; an existing id is kept, so a clone keeps its source's
			// id.
			if (Id == OID.Empty)
			{
				Id = OID.NewOID();
			}
		}

		/// <summary>
		/// Field type.
		/// </summary>
		public FieldType FieldType => ConceptField.FieldType;

		/// <summary>
		/// Indicates whether the field can have string value.
		/// </summary>
		public bool HasStringValue
		{
			get
			{
				// Boolean and concept fields keep their values elsewhere; every other type, Enum
				// included, stores a string.
				switch (FieldType)
				{
					case FieldType.Boolean:
					case FieldType.Concept:
						return false;

					default:
						return true;
				}
			}
		}

		/// <summary>
		/// String field value.
		/// </summary>
		public string StringValue
		{
			get { return _stringValue; }
			set
			{
				Code.AssertState(HasStringValue, "Can not assign string value to concept field");
				// An enum field stores the constant's name. Null clears it without a check;
				// otherwise the name must equal a constant's Name exactly (ordinal comparison).
				if (value != null && FieldType == FieldType.Enum)
				{
					// check enum value
					Code.AssertArgument(ConceptField.EnumValues.Where(x => x.Name == value).Count() > 0, nameof(value), $"'{value}' is not valid enum value");
				}
				_stringValue = value;
			}
		}

		/// <summary>
		/// Indicates whether the field can have object reference value.
		/// </summary>
		public bool HasObjectValue => FieldType == FieldType.Concept;

		/// <summary>
		/// Extracted object reference.
		/// </summary>
		public ExtractedObject ObjectValue
		{
			get
			{
				return _objectValue;
			}

			set
			{
				Code.AssertState(HasObjectValue, "Can not assign object value to non-concept field");

				// Null clears the reference without checks.
				if (value != null)
				{
					Code.AssertArgument(DocumentDefinition == value.DocumentDefinition, nameof(value), "Object of different data structure can not be assigned to this field");
					Code.AssertArgument(ConceptField.ValueConceptIds.Contains(value.Concept.Id), nameof(value), "Objects of concept {0} can not be assigned to this field", value.Concept.Name);

					// The referenced object joins the data set here only when this field is
					// attached; a detached field gets this when its list adds it.
					if (!value.IsAttached && IsAttached)
					{
						ExtractedData.ExtractedObjects.Add(value);
					}
				}
				_objectValue = value;
			}
		}

		/// <summary>
		/// Indicates whether the field can have boolean value.
		/// </summary>
		public bool HasBooleanValue => FieldType == PublicExtractedData.FieldType.Boolean;

		/// <summary>
		/// Boolean value.
		/// </summary>
		public bool? BooleanValue
		{
			get { return _booleanValue; }
			set
			{
				Code.AssertState(HasBooleanValue, "Can not assign bool value to non-boolean field");
				_booleanValue = value;
			}
		}

		/// <summary>
		/// Enumeration constant.
		/// </summary>
		public EnumValue? EnumValue
		{
			get
			{
				if (FieldType != FieldType.Enum)
				{
					return null; // not an enum
				}
				var name = StringValue;
				if (null == name)
				{
					return null;
				}
				// The first constant with the stored name wins. A name with no constant throws
				// rather than returning null, so null always means no value.
				foreach (var value in ConceptField.EnumValues.Where(x => x.Name == name))
				{
					return value;
				}
				throw new InvalidOperationException($"EnumValue is not found for '{name}'");
			}
			set
			{
				Code.AssertState(FieldType == FieldType.Enum, "Can not assign Enum value to non-enum field");
				// Goes through StringValue so the name is validated against this field's
				// constants; null clears the value.
				StringValue = value?.Name;
			}
		}

		/// <summary>
		/// Indicates where the field has been verified manually.
		/// </summary>
		public bool IsVerified { get; set; } = false;

		/// <summary>
		/// Indicates where the field has needed to be verified manually.
		/// </summary>
		public bool NeedVerification { get; set; } = false;

		#endregion Public properties

		#region Public methods

		/// <summary>
		/// Removes the field from the list.
		/// </summary>
		/// <returns><c>true</c> if the field is removed sucessfully.</returns>
		public bool Remove()
		{
			if (!IsLinked)
			{
				return false; // EARLY EXIT: not linked
			}
			ExtractedFieldList.Remove(this);
			return true;
		}

		/// <summary>
		/// Checks whether extracted field is valid.
		/// </summary>
		public void CheckValid()
		{
			// Every field must hold a value of its type. For an attached concept field, its object
			// must also be attached to the same extracted data.
			switch (FieldType)
			{
				case FieldType.Boolean:
					if (null == BooleanValue)
					{
						throw new InvalidOperationException("No value is specified");
					}
					break;
				case FieldType.Concept:
					if (null == ObjectValue)
					{
						throw new InvalidOperationException("No value is specified");
					}
					else if (IsAttached)
					{
						if (!ObjectValue.IsAttached)
						{
							throw new InvalidOperationException("Object value is not included in extracted data");
						}
						if (ExtractedData != ObjectValue.ExtractedData)
						{
							throw new InvalidOperationException("Object value is from different extracted data");
						}
					}
					break;
				default:
					if (null == StringValue)
					{
						throw new InvalidOperationException("No value is specified");
					}
					break;
			}
		}

		#endregion

		#region Equality

		public bool Equals(ExtractedField other)
		{
			if (ReferenceEquals(this, other))
			{
				return true; // EARLY EXIT: the same object
			}
			if (null == other)
			{
				return false;
			}
			// Fields compare by id first, then by value, annotations and verification flags.
			if (Id != other.Id)
			{
				return false;
			}
			if (ConceptField.Id != other.ConceptField.Id)
			{
				return false; // does not happen
			}

			if (FieldType != other.FieldType)
			{
				return false; // does not happen
			}

			switch (FieldType)
			{
				// Object values compare by object id; null equals only null.
				case FieldType.Concept:
					var o1 = ObjectValue;
					var o2 = other.ObjectValue;
					// True when exactly one side is null.
					if (null == o1 ^ null == o2)
					{
						return false;
					}
					else if (null != o1 && o1.Id != o2.Id)
					{
						return false;
					}
					break;
				case FieldType.Boolean:
					if (BooleanValue != other.BooleanValue)
					{
						return false;
					}
					break;
				case FieldType.Enum:
					// Enum values compare by constant id; reading EnumValue throws if a stored
					// name has no constant.
					var e1 = EnumValue;
					var e2 = other.EnumValue;

					if (e1.HasValue != e2.HasValue)
					{
						return false;
					}
					if (e1.HasValue && e1.Value.Id != e2.Value.Id)
					{
						return false;
					}
					break;
				default:
					if (StringValue != other.StringValue)
					{
						return false;
					}
					break;
			}

			if (Annotations != other.Annotations)
			{
				return false;
			}

			if (IsVerified != other.IsVerified)
			{
				return false;
			}

			if (NeedVerification != other.NeedVerification)
			{
				return false;
			}

			return true;
		}

		public override bool Equals(object obj)
		{
			var other = obj as ExtractedField;
			return null != other && Equals(other);
		}

		public override int GetHashCode()
		{
			var hash = new System.HashCode();
			hash.Add(Id);
			hash.Add(ConceptField.Id);
			hash.Add(FieldType);
			hash.Add(FieldType);

			switch (FieldType)
			{
				case FieldType.Concept:
					hash.Add(ObjectValue?.Id);
					break;

				case FieldType.Boolean:
					hash.Add(BooleanValue);
					break;

				// An enum field with no value adds nothing for it, matching Equals.
				case FieldType.Enum:
					var e = EnumValue;
					if (e.HasValue)
					{
						hash.Add(e.Value.Id);
					}
					break;

				default:
					hash.Add(StringValue);
					break;
			}
			hash.Add(Annotations);

			hash.Add(IsVerified);
			hash.Add(NeedVerification);

			return hash.ToHashCode();
		}

		public static bool operator ==(ExtractedField o1, ExtractedField o2)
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

		public static bool operator !=(ExtractedField o1, ExtractedField o2)
		{
			return !(o1 == o2);
		}

		#endregion

		#region Clone

		/// <summary>
		/// Clones element conataining the field. Target object has the same concept as <see cref="ExtractedObject"/>.
		/// </summary>
		/// <param name="targetData">Extracted data.</param>
		/// <returns>The cloned field.</returns>
		public ExtractedField Clone(ExtractedObject targetObject, ExtractedData targetData = null)
		{
			Code.NotNull(targetObject, nameof(targetObject));

			ConceptField conceptField;
			if (targetObject.Concept == ConceptField.Concept)
			{
				conceptField = ConceptField;
			}
			else
			{
				// The target concept must define a field with the same id, or the lookup fails.
				conceptField = targetObject.Concept.Fields[ConceptField.Id];
				if (FieldType != conceptField.FieldType)
				{
					throw new InvalidOperationException("Incompatible field type for field " + conceptField.Name);
				}
			}

			// The copy is unlinked, so setting Id here is allowed.
			var result = new ExtractedField(conceptField)
			{
				Id = Id,

				IsVerified = IsVerified,
				NeedVerification = NeedVerification,
			};

			switch (FieldType)
			{
				case FieldType.Concept:
					var value = ObjectValue;
					// Without targetData the copy references the same object; with it, the object
					// is found in targetData or cloned into it.
					if (null != value && targetData != null)
					{
						value = result.FindOrClone(targetData, value);
					}
					result.ObjectValue = value;
					break;

				case FieldType.Enum:
					// can not assign, in order to avoid validation (field from another doc def can have another enum)
					if (ConceptField == conceptField)
					{
						result._stringValue = _stringValue;
					}
					else
					{
						// A different concept field matches the constant by id, since its name
						// there may differ.
						var sourceEnumValue = EnumValue;
						if (sourceEnumValue != null)
						{
							var targetEnumValue = conceptField.FindEnumValueById(sourceEnumValue.Value.Id);
							if (!targetEnumValue.HasValue)
							{
								throw new InvalidOperationException(string.Format("Enum value {0} is not found in field {1}", sourceEnumValue.Value.Id, conceptField.Name));
							}
							result.EnumValue = targetEnumValue;
						}
					}
					break;

				case FieldType.Boolean:
					result.BooleanValue = BooleanValue;
					break;

				default:
					result.StringValue = StringValue;
					break;
			}

			foreach (var annotation in Annotations)
			{
				result.Annotations.Add(annotation.Clone());
			}

			return result;
		}

		/// <summary>
		/// Resolution order: the same object if already attached to targetData, then a lookup by
		/// id, and otherwise a clone into a concept of targetData's document definition.
		/// </summary>
		private ExtractedObject FindOrClone(ExtractedData targetData, ExtractedObject source)
		{
			if (source.IsAttached && source.ExtractedData == targetData) // simple case (just in case)
			{
				return source; // EARLY EXIT: attached object from the same data
			}

			// find target object
			if (targetData.ExtractedObjects.TryGetValue(source.Id, out var result))
			{
				// found
				return result; // EARLY EXIT: object from target data
			}

			Concept targetConcept;

			// special case: referenced document
			if (targetData.DocumentDefinition == source.DocumentDefinition)
			{
				targetConcept = source.Concept;
			}
			else
			{
				// Across document definitions, the field's implied value concept takes precedence
				// over the source object's concept id.
				var implicitConceptId = ConceptField.GetImpliedValueConceptId();
				targetConcept = targetData.DocumentDefinition.Concepts[implicitConceptId ?? source.Concept.Id];
			}

			return source.Clone(targetConcept, targetData);
		}

		#endregion

		#region Values

		/// <summary>
		/// Registers this field's object value in the collection; a null value is skipped.
		/// </summary>
		internal void AddObjectValue(ExtractedObjectsCollection extractedObjects)
		{
			var value = ObjectValue;
			if (null != value)
			{
				extractedObjects.Add(value);
			}
		}

		#endregion

		#region Private fields

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ExtractedFieldList _extractedFieldList;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private OID _id;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _stringValue;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ExtractedObject _objectValue;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool? _booleanValue;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string DebuggerValue
		{
			get
			{
				switch (FieldType)
				{
					case FieldType.Enum:
						return StringValue;
					default:
						if (HasBooleanValue)
						{
							return BooleanValue.ToString();
						}
						else if (HasStringValue)
						{
							return "\"" + StringValue + "\"";
						}
						else if (HasObjectValue)
						{
							var concept = ObjectValue?.Concept;
							if (null == concept)
							{
								return "null";
							}
							else if (!string.IsNullOrEmpty(concept.Name))
							{
								return concept.Name;
							}
							else
							{
								return concept.Id.Value;
							}
						}
						else
						{
							return "<unknown>";
						}
				}
			}
		}

		#endregion
	}
}
