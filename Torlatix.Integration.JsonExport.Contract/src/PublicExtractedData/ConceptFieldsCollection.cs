/*
 * Keeps the fields of one concept in a private dictionary keyed by OID, and offers three views
 * built on demand: a read-only wrapper of that map, a list ordered by FieldComparer, and a name
 * lookup that marks shared names. Add and Remove check the owning concept's read-only state and
 * call ResetCache to drop the views. They then change the map and set or clear the field's Concept
 * back-reference, so the map and that reference change together. Enumeration, CopyTo, validation
 * and hashing run over the sorted list, while equality matches fields by id.
 */
#nullable enable

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

using CodeJam;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{
  [DebuggerDisplay("Count = {Count}")]
  public sealed class ConceptFieldsCollection : ICollection<ConceptField>, IEquatable<ConceptFieldsCollection>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Dictionary<OID, ConceptField> _fieldMap = new();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Lazy<ReadOnlyDictionary<OID, ConceptField>> _idDictionary = null!;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Lazy<ReadOnlyCollection<ConceptField>> _sortedFieldList = null!;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Lazy<ReadOnlyDictionary<string, ConceptField?>> _nameDictionary = null!;

    internal ConceptFieldsCollection(Concept concept)
    {
      Code.NotNull(concept, nameof(concept));
      Concept = concept;
      // The Lazy fields start as null, so ResetCache must run here before any view property is
      // read.
      ResetCache();
    }

    #region public properties
    public Concept Concept { get; }

    public DocumentDefinition DocumentDefinition => Concept.DocumentDefinition;

    public int Count => _fieldMap.Count;

    public bool IsReadOnly => DocumentDefinition.IsReadOnly;

    [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
    public ReadOnlyCollection<ConceptField> SortedList => _sortedFieldList.Value;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ICollection<ConceptField> UnsortedList => _fieldMap.Values;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ReadOnlyDictionary<OID, ConceptField> IdDictionary => _idDictionary.Value;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ReadOnlyDictionary<string, ConceptField?> NameDictionary => _nameDictionary.Value;
    #endregion

    #region public methods

    public void Add(ConceptField field)
    {
      Code.NotNull(field, nameof(field));
      Concept.CheckReadOnly();

      // Adding a field that already belongs to this concept does nothing, while a field owned by
      // another concept must be removed there first.
      if (field.IsAttached)
      {
        if (!ReferenceEquals(Concept, field.Concept))
          throw new ArgumentException("Field is already added to another concept");

        return;
      }

      var id = field.Id;
      if (id == OID.Empty)
        throw new ArgumentException("Fields with null id can not be added to concept.");
      if (_fieldMap.ContainsKey(id))
        throw new ArgumentException($"Field with id {id} is already added.");

      // Only the views are dropped here, and they rebuild on their next read, which comes after
      // the map change below.
      ResetCache();

      _fieldMap[id] = field;
      field.Concept = Concept;
    }

    public void AddRange(IEnumerable<ConceptField> itemList)
    {
      foreach (var item in itemList)
        Add(item);
    }

    void ICollection<ConceptField>.Clear()
    {
      if (Count == 0)
        return;

      // SortedList is a separate list built before the first Remove, so removing from the map
      // inside the loop does not disturb the loop, as looping over the map's own values would.
      foreach (var item in SortedList)
        Remove(item);
    }

    public bool Contains(ConceptField field)
    {
      Code.NotNull(field, nameof(field));
      // A matching id is not enough, because a different instance with the same id gives false.
      if (!TryGetValue(field.Id, out var result))
        return false;
      return ReferenceEquals(field, result);
    }

    public bool TryGetValue(OID id, out ConceptField? field) => _fieldMap.TryGetValue(id, out field);

    public ConceptField this[OID id] => _fieldMap[id];

    public bool ContainsKey(OID id) => _fieldMap.ContainsKey(id);

    /// <summary>
    /// Returns true with a null field when several fields share the name.
    /// </summary>
    public bool TryGetValue(string name, out ConceptField? field) => NameDictionary.TryGetValue(name, out field);

    /// <summary>
    /// Throws KeyNotFoundException for an unknown name and returns null for a shared one.
    /// </summary>
    public ConceptField? this[string name] => NameDictionary[name];

    public bool ContainsKey(string name)
    {
      Code.NotNullNorEmpty(name, nameof(name));
      return NameDictionary.ContainsKey(name);
    }

    public void CopyTo(ConceptField[] array, int arrayIndex) => SortedList.CopyTo(array, arrayIndex);

    public IEnumerator<ConceptField> GetEnumerator() => SortedList.GetEnumerator();

    public bool Remove(ConceptField field)
    {
      Code.NotNull(field, nameof(field));

      // Detached fields and fields of another concept return false before the read-only check, so
      // CheckReadOnly throws only for a field this collection owns.
      if (!field.IsAttached)
        return false;

      if (!ReferenceEquals(Concept, field.Concept))
        return false;
      Concept.CheckReadOnly();

      ResetCache();

      field.Concept = null;
      // The back-reference is cleared first, and the id must still be in the map, or the attached
      // state and the map disagree.
      Code.BugIf(!_fieldMap.Remove(field.Id), "Attached field is not found in id map");
      return true;
    }
    #endregion


    #region Validation

    /// <summary>
    /// Stops at the first shared name before any field-level check, and only passes repair on to
    /// each field.
    /// </summary>
    public void CheckValid(bool repair = false)
    {
      foreach (var pair in NameDictionary)
      {
        if (pair.Value is null)
          throw new ArgumentException("Fields with duplicate name: " + pair.Key);
      }
      foreach (var field in this)
        field.CheckValid(repair);
    }

    #endregion


    #region Equality

    public bool Equals(ConceptFieldsCollection? other)
    {
      if (ReferenceEquals(this, other))
        return true;

      if (other is null)
        return false;

      if (Count != other.Count)
        return false;

      foreach (var field in UnsortedList)
      {
        if (!other.TryGetValue(field.Id, out var otherField))
          return false;
        // Compares with ConceptField's inequality operator. Since the counts match and every id is
        // found, the two id sets are equal.
        if (field != otherField)
          return false;
      }
      return true;
    }

    public override bool Equals(object? obj) => obj is ConceptFieldsCollection collection && Equals(collection);

    public override int GetHashCode()
    {
      var hash = default(HashCode);
      hash.Add(Count);
      // Hashing in sorted order gives equal collections the same hash whatever order they were
      // filled in, which matches Equals ignoring order.
      foreach (var field in SortedList)
        hash.Add(field);
      return hash.ToHashCode();
    }

    public static bool operator ==(ConceptFieldsCollection o1, ConceptFieldsCollection o2)
    {
      // Also returns true when both operands are null.
      if (ReferenceEquals(o1, o2))
        return true;

      if (o1 is null || o2 is null)
        return false;

      return o1.Equals(o2);
    }

    public static bool operator !=(ConceptFieldsCollection o1, ConceptFieldsCollection o2) => !(o1 == o2);

    #endregion

    internal void ResetCache()
    {
      _idDictionary = new Lazy<ReadOnlyDictionary<OID, ConceptField>>(() =>
        new ReadOnlyDictionary<OID, ConceptField>(_fieldMap));

      // Example: fields "b"(id 1), "a"(id 2), "a"(id 1) sort as "a"(1), "a"(2), "b"(1).
      _sortedFieldList = new Lazy<ReadOnlyCollection<ConceptField>>(() =>
        _fieldMap.Values.OrderBy(field => field, FieldComparer.Instance).ToList().AsReadOnly());

      _nameDictionary = new Lazy<ReadOnlyDictionary<string, ConceptField?>>(() =>
      {
        var result = new Dictionary<string, ConceptField?>(StringComparer.Ordinal);
        foreach (var field in _fieldMap.Values)
        {
          var name = field.Name;

          // Example: names "x", "y", "x" give x mapped to null and y mapped to the "y" field.
          if (result.ContainsKey(name))
            result[name] = null;
          else
            result[name] = field;
        }
        return new ReadOnlyDictionary<string, ConceptField?>(result);
      });
    }


    #region IEnumerable

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    #endregion

    public class FieldComparer : IComparer<ConceptField>
    {
      private static readonly FieldComparer _instance = new();

      public static FieldComparer Instance => _instance;

      public int Compare(ConceptField f1, ConceptField f2)
      {
        Code.NotNull(f1, nameof(f1));
        Code.NotNull(f2, nameof(f2));

        // Ordinal comparison orders by character code, so "Z" sorts before "a". Equal names fall
        // back to the id, so no two distinct fields compare equal.
        var result = StringComparer.Ordinal.Compare(f1.Name, f2.Name);
        if (result != 0)
          return result;

        return f1.Id.CompareTo(f2.Id);
      }
    }
  }
}
