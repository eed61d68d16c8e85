/*
 * Migrates extracted data to a new document definition by copying each object reached from the
 * source root into a target object of the matching concept. Fields whose ids exist in the target
 * concept are copied directly; others are rerouted along a path of concept fields or discarded.
 * Source objects are grouped into clusters: the root, values of repeatable fields and objects
 * reached from more than one parent each head their own cluster, while values of non-repeatable
 * fields join their parent's cluster. A field with no direct match is queued on its cluster's
 * record with a path from the cluster head's target concept, and the queue is drained after the
 * object's own fields, creating intermediate objects as needed. Every field that cannot be placed
 * ends up in DiscardedFields, and an instance can run Migrate only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeJam;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{
	/// <summary>
	/// Allows migration from <see cref="Source"/> extracted data to new structure (<see cref="Target"/>).
	/// </summary>
	public class DataMigrator
	{
		/// <summary>
		/// Keyed by source object Id and also by the Ids of intermediate target objects created
		/// during path migration; a non-empty map marks a finished run.
		/// </summary>
		private readonly Dictionary<OID, ObjectMigration> _objectMigrationMap = new Dictionary<OID, ObjectMigration>();
		/// <summary>
		/// Stays null until the first discard, which lets Migrate skip RemoveEmptyFields when
		/// nothing was lost.
		/// </summary>
		private List<ExtractedField> _discardedFields;
		/// <summary>
		/// Lazily created cache of FindMigrationPath results, keyed by target concept Id.
		/// </summary>
		private Dictionary<OID, ConceptDescendantData> _conceptDescendantDataMap;

		public DataMigrator(DocumentDefinition targetStructure, ExtractedData source)
		{
			Target = new ExtractedData(targetStructure);
			Source = source;
		}

		public ExtractedData Source { get; }

		public ExtractedData Target { get; }

		public DocumentDefinition TargetStructure => Target.DocumentDefinition;

		/// <summary>
		/// Null when nothing was discarded; the entries are the source field instances, not copies.
		/// </summary>
		public List<ExtractedField> DiscardedFields => _discardedFields;

		public ExtractedData Migrate()
		{
			// A second call fails here because the first run filled the map.
			Code.AssertState(_objectMigrationMap.Count == 0, "Data is already migrated");

			// migrate objects which are available by path from root object
			Target.Root = MigrateObject(TargetStructure.Root, Source.Root, true);
			Code.BugIf(Target.Root == null, "Failed to migrate root object.");

			// find and discard data which is not available by path from root object
			foreach (var sourceExtractedObject in Source.ExtractedObjects)
			{
				// Objects never reached, or reached without a target and not already lifted into a
				// cluster, lost all their data, so their fields are reported.
				if (!_objectMigrationMap.TryGetValue(sourceExtractedObject.Id, out var migration) ||
				    migration.Target == null && !migration.IsDiscarded)
				{
					// Objects that got a target had their fields handled one by one, so only
					// unreached or unplaced objects are reported wholesale.
					foreach (var fieldList in sourceExtractedObject.Fields)
					{
						DiscardFieldList(fieldList);
					}
				}
			}

			if (_discardedFields != null)
			{
				// Runs only after a discard because discards can leave target field lists created
				// but never filled.
				Target.RemoveEmptyFields();
			}

			return Target;
		}


		private ExtractedObject MigrateObject(Concept concept, ExtractedObject source, bool isIsolated)
		{
			var migration = GetOrCreateObjectMigration(source, isIsolated);

			// A source object shared by several fields gets one target; a reference that expects
			// another concept yields null, so the caller discards that field.
			if (migration.Target != null)
			{
				if (migration.Target.Concept != concept)
				{
					// ambiguous target for migration
					return null;
				}

				return migration.Target;
			}

			// create target
			var target = new ExtractedObject(concept) {Id = source.Id};
			foreach (var annotation in source.Annotations)
			{
				target.Annotations.Add(annotation.Clone());
			}

			// Target is set before the fields migrate, so a cycle back to this object returns the
			// existing target instead of recursing forever.
			migration.Target = target;
			MigrateObjectFields(migration);

			return target;
		}

		private ObjectMigration GetOrCreateObjectMigration(ExtractedObject source, bool isIsolated)
		{
			if (!_objectMigrationMap.TryGetValue(source.Id, out var migration))
			{
				migration = new ObjectMigration {Source = source};
				_objectMigrationMap.Add(source.Id, migration);
			}

			// An isolated request turns the record into a cluster head; meeting a record already
			// linked to another parent is treated as a bug.
			if (isIsolated && migration.Parent != migration)
			{
				// ambiguous cluster for migration
				Code.BugIf(migration.Parent != null, "Conflicting values for migrated object cluster");
				migration.Parent = migration;
			}

			return migration;
		}

		private void MigrateObjectFields(ObjectMigration objectMigration)
		{
			Code.NotNull(objectMigration, nameof(objectMigration));
			var target = objectMigration.Target;
			Code.BugIf(target == null, "No migration target");

			if (objectMigration.Source != null)
			{
				// first migration iteration
				ObjectMigration clusterMigration = null;
				foreach (var fieldList in objectMigration.Source.Fields)
				{
					// Empty lists are skipped so no empty target list is created and no cluster
					// lookup is triggered.
					if (fieldList.Count == 0) continue;

					if (target.Concept.Fields.TryGetValue(fieldList.ConceptField.Id, out var conceptField))
					{
						MigrateFieldList(target.Fields.GetOrCreate(conceptField), fieldList);
					}
					else
					{
						// The cluster is looked up at most once per object, and only when a field
						// has no direct match.
						if (clusterMigration == null)
						{
							clusterMigration = FindObjectCluster(objectMigration);
						}

						TryCreateFieldMigration(clusterMigration, fieldList);
					}
				}
			}

			// other migration iterations
			while (objectMigration.FieldMigrations != null)
			{
				// The queue is detached before running because discards inside RunFieldMigrations
				// can enqueue new migrations on the same record; the loop repeats until none
				// remain.
				var migrationList = objectMigration.FieldMigrations;
				objectMigration.FieldMigrations = null;
				RunFieldMigrations(0, objectMigration, migrationList);
			}
		}

		private bool MigrateFieldList(ObjectMigration objectMigration, ConceptField conceptField,
			ExtractedFieldList sourceList)
		{
			// A record with a source whose concept declares this field id keeps that slot for its
			// own data.
			if (objectMigration.Source != null && objectMigration.Source.Concept.Fields.ContainsKey(conceptField.Id))
			{
				// prevent conflict with existing source fields
				return false;
			}

			var target = objectMigration.Target.Fields.GetOrCreate(conceptField);
			// Only an empty target list may receive rerouted values, so the first migration into a
			// field wins.
			if (target.Count > 0)
			{
				// prevent conflict with existing migrated field
				return false;
			}

			MigrateFieldList(target, sourceList);
			return true;
		}

		private void MigrateFieldList(ExtractedFieldList target, ExtractedFieldList source)
		{
			foreach (var sourceField in source)
			{
				// A non-repeatable target keeps only its first successfully migrated value; later
				// ones are discarded.
				if (target.Count > 0 && !target.ConceptField.IsRepeatable)
				{
					DiscardField(sourceField);
					continue;
				}

				var targetField = MigrateField(target.ConceptField, sourceField);
				if (targetField == null)
				{
					DiscardField(sourceField);
					continue;
				}

				target.Add(targetField);
			}
		}

		private ExtractedField MigrateField(ConceptField conceptField, ExtractedField source)
		{
			var isConceptField = conceptField.FieldType == FieldType.Concept;
			var isConceptSource = source.FieldType == FieldType.Concept;
			// Object values and plain values never convert into each other.
			if (isConceptField != isConceptSource)
			{
				// can't migrate between object and other field types
				return null;
			}

			// The new field keeps the source field's Id and verification flags.
			var target = new ExtractedField(conceptField)
			{
				Id = source.Id, IsVerified = source.IsVerified, NeedVerification = source.NeedVerification
			};
			if (conceptField.FieldType == source.FieldType)
			{
				switch (conceptField.FieldType)
				{
					case FieldType.Concept:
						var objectValue = source.ObjectValue;
						if (objectValue == null) return null;

						var targetConcept = GetTargetConcept(conceptField, objectValue);
						if (targetConcept == null) return null;

						// A value held by a repeatable field becomes the head of its own cluster.
						objectValue = MigrateObject(targetConcept, objectValue, target.ConceptField.IsRepeatable);
						if (objectValue == null) return null;

						target.ObjectValue = objectValue;
						break;
					case FieldType.Enum:
						// Within the same concept field the stored string is copied verbatim;
						// across fields the enum value is looked up by its Id in the target field.
						if (target.ConceptField == source.ConceptField)
						{
							target.StringValue = source.StringValue;
						}
						else if (source.EnumValue.HasValue)
						{
							target.EnumValue = conceptField.FindEnumValueById(source.EnumValue.Value.Id);
						}
						break;
					case FieldType.Boolean:
						target.BooleanValue = source.BooleanValue;
						break;
					default:
						target.StringValue = source.StringValue;
						break;
				}
			}
			else
			{
				// implicit string conversion from source
				if (target.FieldType == FieldType.String)
				{
					// The first annotation's raw text is preferred; e.g. a source whose first
					// annotation holds "12,5" gives "12,5", and without annotations StringValue or
					// an empty string is used.
					var convertedValue = source.Annotations.FirstOrDefault()?.RawValue;
					if (string.IsNullOrEmpty(convertedValue))
					{
						convertedValue = source.StringValue ?? string.Empty;
					}

					target.StringValue = convertedValue;
				}
				else if (target.HasStringValue && target.FieldType != FieldType.Enum)
				{
					// reset string for a non-string non-enum field
					target.StringValue = string.Empty;
				}
			}

			foreach (var annotation in source.Annotations)
			{
				target.Annotations.Add(annotation.Clone());
			}

			return target;
		}

		private Concept GetTargetConcept(ConceptField conceptField, ExtractedObject objectValue)
		{
			// An implied value concept on the target field overrides the source object's concept;
			// an Id missing from the target structure yields null and the field is discarded.
			var conceptId = conceptField.GetImpliedValueConceptId() ?? objectValue.Concept.Id;
			return TargetStructure.Concepts.TryGetValue(conceptId, out var result) ? result : null;
		}

		private ObjectMigration FindObjectCluster(ObjectMigration objectMigration)
		{
			// search existing migration instance above the tree
			if (objectMigration.Parent == null)
			{
				// Parent links are built lazily, by walking the whole source tree the first time a
				// record without a parent needs its cluster.
				CollectObjectChildrenParents(Source.Root, null);
			}

			// Follows parents up to the record that is its own parent, which is the cluster head.
			while (objectMigration.Parent != objectMigration)
			{
				Code.BugIf(objectMigration.Parent == null, "Failed to find migration parent");
				objectMigration = objectMigration.Parent;
			}

			return objectMigration;
		}

		private void TryCreateFieldMigration(ObjectMigration clusterMigration, ExtractedFieldList fieldList)
		{
			Code.BugIf(clusterMigration?.Target == null, "No migration target");
			// The path is looked up relative to the cluster head's target concept, so fields can
			// move up from nested objects.
			var path = FindMigrationPath(clusterMigration.Target.Concept, fieldList.ConceptField.Id);
			if (path != null)
			{
				if (clusterMigration.FieldMigrations == null)
				{
					clusterMigration.FieldMigrations = new List<FieldMigration>();
				}

				clusterMigration.FieldMigrations.Add(new FieldMigration {FieldList = fieldList, Path = path});
				return;
			}

			DiscardFieldListAndTryMigrateDescendants(clusterMigration, fieldList);
		}

		private void DiscardFieldListAndTryMigrateDescendants(ObjectMigration clusterMigration,
			ExtractedFieldList fieldList)
		{
			DiscardFieldList(fieldList);
			// Only values of non-repeatable concept fields share this cluster; repeatable values
			// head their own clusters and are not flattened.
			if (fieldList.FieldType == FieldType.Concept && !fieldList.ConceptField.IsRepeatable)
			{
				// try to migrate descendant fields
				foreach (var field in fieldList)
				{
					var objectValue = field.ObjectValue;
					if (objectValue != null)
					{
						CreateDeletedObjectFieldMigrations(clusterMigration, objectValue);
					}
				}
			}
		}

		private void CreateDeletedObjectFieldMigrations(ObjectMigration clusterMigration, ExtractedObject source)
		{
			var migration = GetOrCreateObjectMigration(source, false);
			var cluster = FindObjectCluster(migration);

			// Any other cluster can only mean the object heads its own cluster, so its data is
			// left to that object's migration.
			if (cluster != clusterMigration)
			{
				// object was migrated or is part of another cluster
				Code.BugIf(cluster != migration, "Unexpected object cluster");
				return;
			}

			Code.BugIf(migration.IsDiscarded, "Object is discarded twice");
			// IsDiscarded stops Migrate from reporting this object's fields as lost, since each
			// field list is queued below.
			migration.IsDiscarded = true;

			foreach (var fieldList in source.Fields)
			{
				TryCreateFieldMigration(clusterMigration, fieldList);
			}
		}

		private void RunFieldMigrations(int depth, ObjectMigration objectMigration,
			List<FieldMigration> migrationList)
		{
			Code.NotNull(objectMigration, nameof(objectMigration));
			Code.NotNull(migrationList, nameof(migrationList));
			var target = objectMigration.Target;
			Code.BugIf(target == null, "Expected valid migration target");

			// collect nested migrations (can produce same values with different options)
			var migrationPerConceptFieldId = new Dictionary<OID, List<FieldMigration>>();
			foreach (var migration in migrationList)
			{
				// Path[depth] is a field of this record's target concept, and its last element is
				// the field that receives the values.
				var conceptField = migration.Path[depth];
				if (migration.Path.Length == depth + 1)
				{
					// should be last migration in chain
					if (!MigrateFieldList(objectMigration, conceptField, migration.FieldList))
					{
						DiscardFieldList(migration.FieldList);
					}
				}
				else
				{
					if (!migrationPerConceptFieldId.TryGetValue(conceptField.Id, out var list))
					{
						// Migrations that share the next intermediate field are grouped so they
						// fill one nested object.
						migrationPerConceptFieldId[conceptField.Id] = list = new List<FieldMigration>();
					}

					list.Add(migration);
				}
			}

			// process field migrations for result object value
			foreach (var migrationListPerField in
				migrationPerConceptFieldId.Values.OrderBy(m => m[0].Path[depth], ConceptFieldsCollection.FieldComparer.Instance))
			{
				// run migration per target object field
				var conceptField = migrationListPerField[0].Path[depth];
				var fieldList = target.Fields.GetOrCreate(conceptField);

				// preventing conflicts with existing migrated objects
				// ... several fields to same concept or existing migrated objects
				if (fieldList.Count > 1)
				{
					DiscardMigrationList(objectMigration, migrationListPerField);
					continue;
				}

				ObjectMigration nestedObjectMigration;
				if (fieldList.Count != 0)
				{
					// previously added migrated object
					_objectMigrationMap.TryGetValue(fieldList[0].ObjectValue.Id, out nestedObjectMigration);
					Code.BugIf(nestedObjectMigration?.Target == null, "Expected valid migration target");
					if (FindObjectCluster(nestedObjectMigration) != objectMigration)
					{
						DiscardMigrationList(objectMigration, migrationListPerField);
						continue;
					}
				}
				else
				{
					// empty field
					var conceptId = conceptField.GetImpliedValueConceptId();
					Code.BugIf(conceptId == null, "Expected valid implied concept");
					var nestedObjectValue = new ExtractedObject(TargetStructure.Concepts[conceptId.Value]);
					fieldList.Add(new ExtractedField(conceptField) {Id = nestedObjectValue.EnsureId(), ObjectValue = nestedObjectValue});
					nestedObjectMigration = new ObjectMigration {Target = nestedObjectValue, Parent = objectMigration};
					_objectMigrationMap.Add(nestedObjectMigration.Target.Id, nestedObjectMigration);
				}

				// E.g. for path [f, g] at depth 0 the group under f fills or creates the object in
				// f, and at depth 1 the values go into g.
				RunFieldMigrations(depth + 1, nestedObjectMigration, migrationListPerField);
			}
		}

		private void DiscardMigrationList(ObjectMigration objectMigration, List<FieldMigration> migrationList)
		{
			// Discarded lists are rerouted relative to the cluster head, not the intermediate
			// object.
			var cluster = FindObjectCluster(objectMigration);
			foreach (var migration in migrationList)
			{
				DiscardFieldListAndTryMigrateDescendants(cluster, migration.FieldList);
			}
		}

		private void CollectObjectChildrenParents(ExtractedObject extractedObject, ObjectMigration parentMigration)
		{
			// Objects reached with no parent, the root or values of repeatable fields, become
			// cluster heads here.
			var migration = GetOrCreateObjectMigration(extractedObject, parentMigration == null);
			if (migration.Parent != migration)
			{
				// Reaching an already-linked object from a second parent makes it head its own
				// cluster.
				migration.Parent = migration.Parent == null ? parentMigration : migration;
			}

			// The flag stops repeated walks and cycles, but the link update above still runs for
			// every path that reaches the object.
			if (migration.IsChildrenParentsCollected)
				return;

			migration.IsChildrenParentsCollected = true;
			foreach (var fieldList in extractedObject.Fields)
			{
				if (fieldList.FieldType != FieldType.Concept)
					continue;

				// Values of repeatable fields start their own clusters, so they are passed no
				// parent.
				var childrenParentMigration = fieldList.ConceptField.IsRepeatable ? null : migration;
				foreach (var field in fieldList)
				{
					var objectValue = field.ObjectValue;
					if (objectValue != null)
					{
						CollectObjectChildrenParents(objectValue, childrenParentMigration);
					}
				}
			}
		}

		private ConceptField[] FindMigrationPath(Concept concept, OID fieldId)
		{
			if (_conceptDescendantDataMap == null)
			{
				_conceptDescendantDataMap = new Dictionary<OID, ConceptDescendantData>();
			}

			if (!_conceptDescendantDataMap.TryGetValue(concept.Id, out var descendantData))
			{
				descendantData = CreateConceptDescendantData(concept);
				_conceptDescendantDataMap[concept.Id] = descendantData;
			}

			// Null means the field id is absent or ambiguous under this concept, so the caller
			// discards the field.
			descendantData.FieldPaths.TryGetValue(fieldId, out ConceptField[] result);
			return result;
		}

		private ConceptDescendantData CreateConceptDescendantData(Concept concept)
		{
			var descendantData = new ConceptDescendantData
			{
				Concepts = new Dictionary<OID, Concept>(),
				Fields = new Dictionary<OID, ConceptField>(),
				FieldPaths = new Dictionary<OID, ConceptField[]>()
			};

			// collecting available descendant fields and concepts
			CollectDescendantConceptsAndFields(descendantData, concept);

			// find concept field path for migrated fields
			CollectConceptFieldPaths(descendantData, concept, new List<ConceptField>());
			return descendantData;
		}

		private void CollectDescendantConceptsAndFields(ConceptDescendantData descendantData, Concept concept)
		{
			// A concept reached twice, through a cycle or another branch, is set to null and not
			// descended into again.
			if (descendantData.Concepts.TryGetValue(concept.Id, out var existingAtPath))
			{
				if (existingAtPath != null)
				{
					// mark as unavailable - ambiguous from root object (relative to migrated object)
					descendantData.Concepts[concept.Id] = null;
				}

				return;
			}

			// concept is available for target cluster
			descendantData.Concepts[concept.Id] = concept;
			foreach (var conceptField in concept.Fields)
			{
				// A field id seen in two concepts is set to null, so it cannot be a migration
				// destination.
				if (!descendantData.Fields.TryGetValue(conceptField.Id, out var existingField))
				{
					descendantData.Fields[conceptField.Id] = conceptField;
				}
				else if (existingField != null)
				{
					// mark as unavailable - ambiguous
					descendantData.Fields[conceptField.Id] = null;
				}
			}

			foreach (var field in concept.Fields)
			{
				if (field.FieldType != FieldType.Concept)
					continue;
				var valueConcepts = field.ValueConcepts;
				if (valueConcepts == null)
					continue;

				foreach (var valueConcept in valueConcepts)
				{
					CollectDescendantConceptsAndFields(descendantData, valueConcept);
				}
			}
		}

		private void CollectConceptFieldPaths(ConceptDescendantData descendantData, Concept concept,
			List<ConceptField> fieldStack)
		{
			foreach (var field in concept.Fields)
			{
				// available only previously collected fields
				if (descendantData.Fields[field.Id] == null)
					continue;

				// Only concept fields with an implied value concept extend a path, and a concept
				// marked ambiguous yields null.
				var nextConceptId = field.FieldType != FieldType.Concept ? null : field.GetImpliedValueConceptId();
				var nextConcept = nextConceptId.HasValue ? descendantData.Concepts[nextConceptId.Value] : null;

				fieldStack.Add(field);
				// The path stores the fields from the root concept down to and including this
				// field.
				descendantData.FieldPaths.Add(field.Id, fieldStack.ToArray());

				// avoid self reference
				if (nextConcept != null)
				{
					CollectConceptFieldPaths(descendantData, nextConcept, fieldStack);
				}

				// Pops this field so the sibling loop continues with the parent path.
				fieldStack.RemoveAt(fieldStack.Count - 1);
			}
		}

		private void DiscardFieldList(ExtractedFieldList fieldList)
		{
			foreach (var field in fieldList)
			{
				DiscardField(field);
			}
		}

		private void DiscardField(ExtractedField field)
		{
			if (_discardedFields == null)
			{
				_discardedFields = new List<ExtractedField>();
			}

			_discardedFields.Add(field);
		}

		#region Nested Types

		/// <summary>
		/// A queued reroute: the source field list and the concept fields leading from the cluster
		/// head's target concept to its destination.
		/// </summary>
		private class FieldMigration
		{
			public ExtractedFieldList FieldList;
			public ConceptField[] Path;
		}

		/// <summary>
		/// Per-object migration state, keyed in the map by object Id.
		/// </summary>
		private class ObjectMigration
		{
			/// <summary>
			/// Null for intermediate objects created during path migration.
			/// </summary>
			public ExtractedObject Source;
			public ExtractedObject Target;
			/// <summary>
			/// Equals this record for a cluster head and is null until parents are linked.
			/// </summary>
			public ObjectMigration Parent;
			/// <summary>
			/// Pending reroutes queued on a cluster head; null when none are pending.
			/// </summary>
			public List<FieldMigration> FieldMigrations;
			public bool IsChildrenParentsCollected;
			/// <summary>
			/// Set when a deleted object's fields were queued individually, so Migrate does not
			/// report them again.
			/// </summary>
			public bool IsDiscarded;
		}

		private class ConceptDescendantData
		{
			/// <summary>
			/// Concepts and fields reachable from one concept, with null marking ambiguous ids,
			/// plus the derived field paths.
			/// </summary>
			public Dictionary<OID, Concept> Concepts;
			public Dictionary<OID, ConceptField> Fields;
			public Dictionary<OID, ConceptField[]> FieldPaths;
		}
		#endregion
	}
}
