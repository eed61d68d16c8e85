/*
 * Holds a set of concepts and the one treated as root, and checks that every concept can be
 * reached from that root through concept-typed fields. Callers fill Concepts and Root, then call
 * SetReadOnly, which validates once and freezes the structure. After that, the Root setter and any
 * other caller of CheckReadOnly throws. A depth-first walk over concept ids serves both validation
 * and GetOrphanConcepts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON;
using CodeJam;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{
	[PublicAPI]
	[DebuggerDisplay("Root = {Root?.Name}")]
	[JsonConverter(typeof(DocumentDefinitionConverter))]
	public sealed class DocumentDefinition : IEquatable<DocumentDefinition>, ICloneable
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Concept _root;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _readOnly;

		public DocumentDefinition()
		{
			Concepts = new ConceptsCollection(this);
		}

		public Concept Root
		{
			get { return _root; }
			set
			{
				// The read-only check comes before the same-reference test, so even a no-op
				// assignment throws once the structure is frozen.
				CheckReadOnly();
				if (ReferenceEquals(_root, value))
					return;
				// A detached concept is added to Concepts here. Assigning null or a new root
				// leaves the previous root in Concepts.
				if (value != null)
				{
					if (value.IsAttached)
					{
						if (!ReferenceEquals(this, value.DocumentDefinition))
							throw new ArgumentException("Can not use root concept from other data structure");
					}
					else
						Concepts.Add(value);
				}
				_root = value;
			}
		}

		public ConceptsCollection Concepts { get; }

		public void CheckValid(bool repair = false)
		{
			if (Root == null)
				throw new InvalidOperationException("Root concept is not set");
			if (!Concepts.Contains(Root))
				throw new InvalidOperationException("Root concept is not included into data structure");
			Concepts.CheckValid(repair);

			// Orphans are found after the collection check. In repair mode they are removed, and
			// the collection is checked again because its contents changed.
			var orphanConcepts = GetOrphanConcepts();
			if (orphanConcepts.Count > 0)
			{
				if (!repair)
					throw new InvalidOperationException("Data structure contains concepts not reachable from root");
				foreach (var conceptToRemove in orphanConcepts)
					Concepts.Remove(conceptToRemove);
				Concepts.CheckValid(repair);
			}
		}

		public bool IsReadOnly => _readOnly;

		public void SetReadOnly()
		{
			if (IsReadOnly)
				return;
			// Validation runs without repair, so orphan concepts make this throw and the flag
			// stays false.
			CheckValid();
			_readOnly = true;
		}

		internal void CheckReadOnly()
		{
			if (IsReadOnly)
				throw new InvalidOperationException("The data structure is read-only");
		}

		public static void CheckConceptName(string name)
		{
			CheckName(name);
		}

		/// <summary>
		/// Unlike CheckConceptName, this rejects an empty name. Both reject null and characters
		/// that are invalid in XML.
		/// </summary>
		public static void CheckFieldName(string name)
		{
			Code.NotNullNorEmpty(name, nameof(name));
			CheckName(name);
		}

		private static void CheckName(string name)
		{
			Code.NotNull(name, nameof(name));
			System.Xml.XmlConvert.VerifyXmlChars(name);
		}

		public List<Concept> GetOrphanConcepts()
		{
			// With no root nothing is reachable, so every concept is returned. Example: root A has
			// a concept field pointing to B, and nothing references C, so the result is [C].
			ISet<OID> reachableSet = new HashSet<OID>();
			if (Root != null)
				AddReachableConcepts(reachableSet, Root);
			return (from x in Concepts
					where !reachableSet.Contains(x.Id)
					select x).ToList();
		}

		private void AddReachableConcepts(ISet<OID> reachableSet, Concept concept)
		{
			// A concept already in the set stops the walk, so a cycle such as A to B to A ends.
			// Ids missing from Concepts are skipped.
			if (!reachableSet.Add(concept.Id))
				return;
			foreach (var field in concept.Fields.UnsortedList)
			{
				if (field.FieldType == FieldType.Concept)
					foreach (var conceptId in field.ValueConceptIds)
					{
						if (Concepts.TryGetValue(conceptId, out var valueConcept))
							AddReachableConcepts(reachableSet, valueConcept);
					}
			}
		}

		public bool Equals(DocumentDefinition other)
		{
			if (ReferenceEquals(this, other))
				return true;
			if (ReferenceEquals(other, null))
				return false;
			if ((Root == null) != (other.Root == null))
				return false;
			if (Root != null && Root.Id != other.Root.Id)
				return false;
			return Concepts == other.Concepts;
		}

		public override bool Equals(object obj)
		{
			return obj is DocumentDefinition o && Equals(o);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(Root?.Id, Concepts);
		}

		public static bool operator ==(DocumentDefinition o1, DocumentDefinition o2)
		{
			if (ReferenceEquals(o1, o2))
				return true;
			if (ReferenceEquals(o1, null) || ReferenceEquals(o2, null))
				return false;
			return o1.Equals(o2);
		}

		public static bool operator !=(DocumentDefinition o1, DocumentDefinition o2)
		{
			return !(o1 == o2);
		}

		/// <summary>
		/// Concepts are cloned first so the root can be found by id in the clone. The clone starts
		/// writable even if this instance is read-only.
		/// </summary>
		public DocumentDefinition Clone()
		{
			var clone = new DocumentDefinition();
			foreach (var concept in Concepts)
				clone.Concepts.Add(concept.Clone());
			if (Root != null)
				clone.Root = clone.Concepts[Root.Id];
			return clone;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
	}
}
