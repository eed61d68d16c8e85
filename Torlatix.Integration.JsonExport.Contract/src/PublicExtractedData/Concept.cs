using System;
using System.Diagnostics;
using CodeJam;
using JetBrains.Annotations;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{
	/// <summary>
	/// A kind of object in a DocumentDefinition, with its fields. Changes are refused once the
	/// definition it belongs to is read-only.
	/// </summary>
	[PublicAPI]
	[DebuggerDisplay("Name = {Name}, Fields = {Fields.Count}")]
	public sealed class Concept : IEquatable<Concept>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private OID _id;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _name;

		public Concept()
		{
			Fields = new ConceptFieldsCollection(this);
		}

		public OID Id
		{
			get => _id;
			set
			{
				// ConceptsCollection keys its map by Id, so it is fixed while attached.
				Code.AssertState(!IsAttached, "Can not set Id for attached concept.");
				_id = value;
			}
		}

		public string Name
		{
			get => _name;
			set
			{
				DocumentDefinition.CheckConceptName(value);
				CheckReadOnly();
				_name = value;
				// The owner's sorted list and name map depend on the name.
				if (IsAttached)
					DocumentDefinition.Concepts.ResetCache();
			}
		}

		public ConceptFieldsCollection Fields { get; }

		/// <summary>Set by ConceptsCollection on Add and cleared on Remove</summary>
		public DocumentDefinition DocumentDefinition { get; internal set; }

		public bool IsAttached => DocumentDefinition != null;

		/// <summary>A detached concept is still being built, so only an attached one can be read-only</summary>
		internal void CheckReadOnly()
		{
			if (IsAttached)
				DocumentDefinition.CheckReadOnly();
		}

		public void CheckValid(bool repair = false)
		{
			Fields.CheckValid(repair);
		}

		/// <summary>Creates a detached copy with the same id, name and copies of the fields</summary>
		public Concept Clone()
		{
			var result = new Concept { _id = _id, _name = _name };
			foreach (var field in Fields)
				result.Fields.Add(field.Clone());
			return result;
		}

		#region Equality

		public bool Equals(Concept other)
		{
			if (ReferenceEquals(this, other))
				return true;
			if (other is null)
				return false;
			return Id == other.Id && Name == other.Name && Fields == other.Fields;
		}

		public override bool Equals(object obj) => obj is Concept other && Equals(other);
		public override int GetHashCode() => HashCode.Combine(Id, Name, Fields);

		public static bool operator ==(Concept o1, Concept o2)
		{
			if (ReferenceEquals(o1, o2))
				return true;
			if ((o1 is null) || (o2 is null))
				return false;
			return o1.Equals(o2);
		}

		public static bool operator !=(Concept o1, Concept o2) => !(o1 == o2);

		#endregion
	}
}
