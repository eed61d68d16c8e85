/*
 * Holds the objects extracted for one frozen document definition, with a root object whose concept
 * must be that definition's root concept. Objects enter the collection through Root or
 * ExtractedObjects. CheckValid then walks object references from the root, removes or rejects
 * unreachable objects and validates the rest. Equality uses the root id and the object collection,
 * and Clone can move the data onto another definition.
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
	[DebuggerDisplay("DocumentDefinition = {DocumentDefinition.Root.Name}")]
	[PublicAPI]
	[JsonConverter(typeof(ExtractedDataConverter))]
	public sealed class ExtractedData : IEquatable<ExtractedData>, ICloneable
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ExtractedObject _root;

		public ExtractedData(DocumentDefinition documentDefinition)
		{
			Code.NotNull(documentDefinition, nameof(documentDefinition));
			// Throws unless the definition was frozen with SetReadOnly, so its Root cannot be
			// reassigned while this object uses it.
			Code.AssertArgument(documentDefinition.IsReadOnly, nameof(documentDefinition), "DocumentDefinition must be read-only to construct ExtractedData");
			DocumentDefinition = documentDefinition;
			ExtractedObjects = new ExtractedObjectsCollection(this);
		}

		public DocumentDefinition DocumentDefinition { get; }

		public ExtractedObject Root
		{
			get => _root;
			set
			{
				if (value != null)
				{
					// The check is by reference, so an object built on a clone of the root concept
					// is rejected. Unlike DocumentDefinition.Root, this setter has no read-only
					// check.
					Code.AssertArgument(ReferenceEquals(value.Concept, DocumentDefinition.Root), nameof(value),
						"ExtractedData root object must be of the root concept");
					ExtractedObjects.Add(value);
				}
				_root = value;
			}
		}

		public ExtractedObjectsCollection ExtractedObjects { get; }

		public void CheckValid(bool repair = false)
		{
			if (Root == null)
				throw new InvalidOperationException("Root object is not set");
			if (!Root.IsAttached)
				throw new InvalidOperationException("Root object is not included in extracted data");

			// Orphans are removed before the per-object loop, so in repair mode only reachable
			// objects are validated.
			var orphanObjects = GetOrphanObjects();
			if (orphanObjects.Count > 0)
			{
				if (!repair)
					throw new InvalidOperationException("Extracted data contains objects not reachable from root");
				foreach (var obj in orphanObjects)
					ExtractedObjects.Remove(obj);
			}

			foreach (var extractedObject in ExtractedObjects)
				extractedObject.CheckValid(repair);
		}

		public List<ExtractedObject> GetOrphanObjects()
		{
			// Reachability is tracked by object reference, and only objects with IsAttached set
			// are followed. Detached values held in fields therefore keep nothing reachable.
			var reachableSet = new HashSet<ExtractedObject>();
			if (Root != null)
				AddReachableObjects(reachableSet, Root);

			return (from x in ExtractedObjects
					where !reachableSet.Contains(x)
					select x).ToList();
		}

		private void AddReachableObjects(ISet<ExtractedObject> reachableSet, ExtractedObject extractedObject)
		{
			if (!reachableSet.Add(extractedObject))
				return;
			foreach (var extractedFields in extractedObject.Fields.UnsortedList)
			{
				if (extractedFields.ConceptField.FieldType == FieldType.Concept)
					foreach (var extractedField in extractedFields)
					{
						var obj = extractedField.ObjectValue;
						if (obj != null && obj.IsAttached)
							AddReachableObjects(reachableSet, obj);
					}
			}
		}

		public bool RemoveEmptyFields()
		{
			// Every object is visited even after a change is found. The result is true if any
			// object lost fields.
			bool res = false;
			foreach (var extractedObject in ExtractedObjects)
				if (extractedObject.Fields.RemoveEmpty())
					res = true;
			return res;
		}

		public bool Equals(ExtractedData other)
		{
			if (ReferenceEquals(this, other))
				return true;
			if (ReferenceEquals(other, null))
				return false;
			if ((Root == null) != (other.Root == null))
				return false;
			if (Root != null && Root.Id != other.Root.Id)
				return false;
			return ExtractedObjects == other.ExtractedObjects;
		}

		public override bool Equals(object obj)
		{
			return obj is ExtractedData o && Equals(o);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(Root?.Id, ExtractedObjects);
		}

		public static bool operator ==(ExtractedData o1, ExtractedData o2)
		{
			if (ReferenceEquals(o1, o2))
				return true;
			if (ReferenceEquals(o1, null) || ReferenceEquals(o2, null))
				return false;
			return o1.Equals(o2);
		}

		public static bool operator !=(ExtractedData o1, ExtractedData o2)
		{
			return !(o1 == o2);
		}

		/// <summary>
		/// Passing another definition rebinds the copy to that definition's root concept, and the
		/// constructor requires it to be read-only. With no root, the copy holds no objects.
		/// </summary>
		public ExtractedData Clone(DocumentDefinition documentDefinition = null /* null = keep same document definition */)
		{
			var result = new ExtractedData(documentDefinition ?? DocumentDefinition);
			if (Root != null)
				result.Root = Root.Clone(result.DocumentDefinition.Root, result);
			return result;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
	}
}
