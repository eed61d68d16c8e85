/*
 * Holds the concepts of one document definition in a map keyed by OID, and offers views built on
 * demand: a read-only wrapper of the map, a list ordered by ConceptComparer, and a name lookup
 * that skips unnamed concepts and maps shared names to null. Add and Remove check the definition's
 * read-only state and drop the cached views through ResetCache. They then update the map and the
 * concept's DocumentDefinition back-reference together. Clear, enumeration, validation and hashing
 * walk the sorted list, while equality matches concepts by id and compares each pair by value.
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
  public sealed class ConceptsCollection : ICollection<Concept>, IEquatable<ConceptsCollection>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Dictionary<OID, Concept> _conceptMap = new();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Lazy<ReadOnlyDictionary<OID, Concept>> _idDictionary = null!;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Lazy<ReadOnlyCollection<Concept>> _sortedConceptList = null!;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Lazy<ReadOnlyDictionary<string, Concept?>> _nameDictionary = null!;

    internal ConceptsCollection(DocumentDefinition documentDefinition)
    {
      DocumentDefinition = documentDefinition;
      // Must run before any property is read, since the Lazy fields stay null until ResetCache
      // assigns them.
      ResetCache();
    }

    #region public properties
    public DocumentDefinition DocumentDefinition { get; }

    public int Count => _conceptMap.Count;

    public bool IsReadOnly => DocumentDefinition.IsReadOnly;

    [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
    public ReadOnlyCollection<Concept> SortedList => _sortedConceptList.Value;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ICollection<Concept> UnsortedList => _conceptMap.Values;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ReadOnlyDictionary<OID, Concept> IdDictionary => _idDictionary.Value;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ReadOnlyDictionary<string, Concept?> NameDictionary => _nameDictionary.Value;
    #endregion

    #region public methods

    public void Add(Concept concept)
    {
      Code.NotNull(concept, nameof(concept));
      DocumentDefinition.CheckReadOnly();

      // An already attached concept of this definition is accepted without change, and a concept
      // attached elsewhere raises an error instead of being moved.
      if (concept.IsAttached)
      {
        if (!ReferenceEquals(DocumentDefinition, concept.DocumentDefinition))
          throw new ArgumentException("The concept is already added to different data structure.");

        return;
      }

      var id = concept.Id;
      // The id is the map key, and Contains, Remove and Equals all look concepts up by it, so an
      // empty id is rejected.
      if (id == OID.Empty)
        throw new ArgumentException("Concepts with null id can not be added to data structure.");
      if (_conceptMap.ContainsKey(id))
        throw new ArgumentException($"Concept with id {id} is already added.");

      ResetCache();

      _conceptMap[id] = concept;
      concept.DocumentDefinition = DocumentDefinition;
    }

    public void AddRange(IEnumerable<Concept> itemList)
    {
      foreach (var item in itemList)
        Add(item);
    }

    public void Clear()
    {
      if (Count == 0)
        return;

      // Loops over the sorted list built before the first Remove, so each Remove can reset the
      // cache and edit the map without disturbing the loop.
      foreach (var item in SortedList)
        Remove(item);
    }

    public bool Contains(Concept concept)
    {
      Code.NotNull(concept, nameof(concept));
      if (!TryGetValue(concept.Id, out var result))
        return false;

      // A different instance with the same id gives false.
      return ReferenceEquals(concept, result);
    }

    public bool TryGetValue(OID id, out Concept? concept) => _conceptMap.TryGetValue(id, out concept);

    public Concept this[OID id] => _conceptMap[id];

    public bool ContainsKey(OID id) => _conceptMap.ContainsKey(id);

    /// <summary>
    /// Returns true with a null concept for a shared name, and false for a name never added or an
    /// empty name, since empty names are not indexed.
    /// </summary>
    public bool TryGetValue(string name, out Concept? concept) => NameDictionary.TryGetValue(name, out concept);

    public Concept? this[string name] => NameDictionary[name];

    public bool ContainsKey(string name)
    {
      // Code.NotNullNorEmpty rejects a null or empty name, which the name index never holds.
      Code.NotNullNorEmpty(name, nameof(name));
      return NameDictionary.ContainsKey(name);
    }

    public void CopyTo(Concept[] array, int arrayIndex) => SortedList.CopyTo(array, arrayIndex);

    public IEnumerator<Concept> GetEnumerator() => SortedList.GetEnumerator();

    public bool Remove(Concept concept)
    {
      Code.NotNull(concept, nameof(concept));

      if (!concept.IsAttached)
        return false;

      // Concepts of another definition return false before CheckReadOnly, so a read-only
      // definition throws only when asked to remove one of its own concepts.
      if (!ReferenceEquals(DocumentDefinition, concept.DocumentDefinition))
        return false;
      DocumentDefinition.CheckReadOnly();

      ResetCache();

      concept.DocumentDefinition = null;
      // Asserts that the map still held the id of a concept that was attached here.
      Code.BugIf(!_conceptMap.Remove(concept.Id), "Attached concept is not found in id map");
      return true;
    }
    #endregion


    #region Validation

    public void CheckValid(bool repair = false)
    {
      // Shared names fail first, and unnamed concepts never count as duplicates because ResetCache
      // leaves them out.
      foreach (var pair in NameDictionary)
      {
        if (pair.Value is null)
          throw new ArgumentException("Concepts with duplicate name: " + pair.Key);
      }

      foreach (var concept in this)
        concept.CheckValid(repair);
    }

    #endregion

    #region Equality

    public bool Equals(ConceptsCollection? other)
    {
      if (ReferenceEquals(this, other))
        return true;

      if (other is null)
        return false;

      if (Count != other.Count)
        return false;

      foreach (var concept in UnsortedList)
      {
        if (!other.TryGetValue(concept.Id, out var otherConcept))
          return false;
        // Compares by value through Concept's inequality operator. Equal counts plus every id
        // found means the id sets match.
        if (concept != otherConcept)
          return false;
      }
      return true;
    }

    public override bool Equals(object? obj) => obj is ConceptsCollection collection && Equals(collection);

    public override int GetHashCode()
    {
      var hash = default(HashCode);
      hash.Add(Count);
      // Sorted order keeps the hash equal for equal collections filled in different orders.
      foreach (var concept in SortedList)
        hash.Add(concept);
      return hash.ToHashCode();
    }

    public static bool operator ==(ConceptsCollection o1, ConceptsCollection o2)
    {
      if (ReferenceEquals(o1, o2))
        return true;

      if (o1 is null || o2 is null)
        return false;

      return o1.Equals(o2);
    }

    public static bool operator !=(ConceptsCollection o1, ConceptsCollection o2) => !(o1 == o2);

    #endregion

    internal void ResetCache()
    {
      _idDictionary = new Lazy<ReadOnlyDictionary<OID, Concept>>(() =>
        new ReadOnlyDictionary<OID, Concept>(_conceptMap));

      _sortedConceptList = new Lazy<ReadOnlyCollection<Concept>>(() =>
        _conceptMap.Values.OrderBy(concept => concept, ConceptComparer.Instance).ToList().AsReadOnly());

      _nameDictionary = new Lazy<ReadOnlyDictionary<string, Concept?>>(() =>
      {
        var result = new Dictionary<string, Concept?>(StringComparer.Ordinal);
        foreach (var concept in _conceptMap.Values)
        {
          var name = concept.Name;

          // Null or empty names stay out of the index, so several unnamed concepts neither collide
          // nor become null entries, though they can still be found by id.
          if (string.IsNullOrEmpty(name))
            continue;

          // Example: names "P", "", "P", "Q" give P mapped to null and Q mapped to the "Q"
          // concept.
          if (result.ContainsKey(name))
            result[name] = null;
          else
            result[name] = concept;
        }
        return new ReadOnlyDictionary<string, Concept?>(result);
      });
    }


    #region IEnumerable

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    #endregion

    public class ConceptComparer : IComparer<Concept>
    {
      private static readonly ConceptComparer _instance = new();

      public static ConceptComparer Instance => _instance;

      public int Compare(Concept c1, Concept c2)
      {
        Code.NotNull(c1, nameof(c1));
        Code.NotNull(c2, nameof(c2));

        // Ordinal comparison puts null and empty names ahead of all others. Ties fall back to the
        // id, so concepts with the same name still sort in a fixed order.
        var result = StringComparer.Ordinal.Compare(c1.Name, c2.Name);
        if (result != 0)
          return result;

        return c1.Id.CompareTo(c2.Id);
      }
    }
  }
}
