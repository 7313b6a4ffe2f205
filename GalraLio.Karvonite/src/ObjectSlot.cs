/*
 * Tracks one stored object inside an object space: its id, class id, version, storage location,
 * state and, once loaded, its instance. Slots parsed from the index start Unchanged with no
 * instance. Reading Instance builds the object with the parameterless constructor and fills it
 * from the stored record. In read-write mode, changes are detected either through the
 * ObjectChanged event or, in GetState, by comparing a snapshot with a fresh serialization. Moving
 * from Unchanged to Modified raises the version once, and AcceptChanges returns the slot to
 * Unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GalraLio.Karvonite.Mapping;

namespace GalraLio.Karvonite
{
  internal sealed class ObjectSlot : IEquatable<ObjectSlot>
  {
    long capacity;
    ClassElement classElement;
    int classId;
    bool deleting;
    int id;
    object instance;
    long length;
    ObjectSpace objectSpace;
    /// <summary>
    /// New slots keep -1 until UpdateChunkData sets a position.
    /// </summary>
    long position = -1;
    /// <summary>
    /// The last serialized state, compared in GetState. StartTracking fills it only for instances
    /// without the ObjectChanged event, and a new slot gets one at its first AcceptChanges.
    /// </summary>
    BinaryObject snapshot;
    ObjectState state;
    /// <summary>
    /// Starts at 1 for new objects; EnsureModified raises it once per edit cycle.
    /// </summary>
    int version = 1;

    static char[] headerSeparator = new char[] { '|' };

    #region Constructor

    /// <summary>
    /// Used by Parse for slots read from the index; the instance is loaded later, on demand.
    /// </summary>
    private ObjectSlot(ObjectSpace objectSpace, int id, int classId, int version, long position, long length, long capacity)
    {
      this.id = id;
      this.classId = classId;
      this.version = version;

      this.position = position;
      this.length = length;
      this.capacity = capacity;

      this.state = ObjectState.Unchanged;
      this.Initialize(objectSpace);
    }

    /// <summary>
    /// Wraps an object just added to the space. State is New and tracking starts at once, with no
    /// snapshot since nothing is stored yet.
    /// </summary>
    internal ObjectSlot(ObjectSpace objectSpace, int id, int classId, object obj)
    {
      this.id = id;
      this.classId = classId;
      this.instance = obj;
      this.state = ObjectState.New;

      this.Initialize(objectSpace);
      this.StartTracking(null);
    }
    #endregion

    #region IEquatable<ObjectSlot> Members

    /// <summary>
    /// Identity is the slot id alone, matching GetHashCode.
    /// </summary>
    public bool Equals(ObjectSlot other)
    {
      if (other == null) return false;
      return other.Id == this.Id;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Applies only to classes flagged for cascade delete. For each property marked to propagate
    /// removal, the referenced object, or every non-null item of a domain-object collection, is
    /// passed to ObjectSpace.Remove. Reading the property loads the instance if needed.
    /// </summary>
    void DoCascadeDelete()
    {
      if (!ClassElement.HasCascadeDelete) return;

      foreach (PropertyElement p in ClassElement.Properties)
      {
        if (p.PropagateRemove)
        {
          if (p.MappingKind == MappingKind.DomainClass)
          {
            object other = p.GetValue(this.Instance);
            if (other != null)
            {
              this.ObjectSpace.Remove(other);
            }
          }
          else if (p.MappingKind == MappingKind.Collection && p.CollectionItemMappingKind == MappingKind.DomainClass)
          {
            IList collection = (IList)p.GetValue(this.Instance);
            if (collection != null)
            {
              for (int j = 0; j < collection.Count; j++)
              {
                if (collection[j] != null)
                {
                  this.ObjectSpace.Remove(collection[j]);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Undoes StartTracking: removes the slot from the space's tracking, unsubscribes from
    /// ObjectChanged, and drops the snapshot and instance. It does nothing if the instance was
    /// never loaded.
    /// </summary>
    void EndTracking()
    {
      if (instance != null)
      {
        this.objectSpace.EndTracking(this);

        INotifyObjectChanged notifier = this.instance as INotifyObjectChanged;
        if (notifier != null)
        {
          notifier.ObjectChanged -= new EventHandler(this.ObjectChangedHandler);
        }

        snapshot = null;
        instance = null;
      }
    }

    /// <summary>
    /// Only the first change after a save counts. Version 3 becomes 4 on entering Modified, and
    /// further changes leave it at 4 until AcceptChanges resets the state.
    /// </summary>
    void EnsureModified()
    {
      if (this.state == ObjectState.Unchanged)
      {
        this.state = ObjectState.Modified;
        version++;
      }
    }

    /// <summary>
    /// The instance is assigned before Deserialize runs, so reading Instance during
    /// deserialization, as a self-reference does, does not start a second load. The loaded callback
    /// runs after all properties are set. Tracking then starts with the stored record as the
    /// snapshot, so merely loading the object does not count as a change.
    /// </summary>
    void EnsureInstance()
    {
      if (instance == null)
      {
        instance = ClassElement.ConstructorInfo.Invoke(null);
        BinaryObject binaryObj = objectSpace.GetBinaryObject(this);
        BinaryObject.Deserialize(binaryObj, this);

        IObjectLoadedCallback loadedCallback = instance as IObjectLoadedCallback;
        if (loadedCallback != null)
        {
          loadedCallback.OnLoaded(objectSpace);
        }

        this.StartTracking(binaryObj);
        objectSpace.NotifyObjectLoaded(instance);
      }
    }

    /// <summary>
    /// Throws if the class id is not in the model.
    /// </summary>
    void Initialize(ObjectSpace objectSpace)
    {
      this.objectSpace = objectSpace;
      this.classElement = objectSpace.Model.Classes.Find(ClassId);
      if (classElement == null)
      {
        throw new InvalidOperationException("Class not found in domain model.");
      }
    }

    /// <summary>
    /// Ignored once the slot is deleted, so a deleted object never turns back into Modified.
    /// </summary>
    void ObjectChangedHandler(object sender, EventArgs e)
    {
      if (this.IsDeleted) return;
      this.EnsureModified();
    }

    /// <summary>
    /// Does nothing outside read-write mode.
    /// </summary>
    void StartTracking(BinaryObject librarySnapshot)
    {
      if (!this.ShouldTrackChanges) return;

      INotifyObjectChanged notifier = instance as INotifyObjectChanged;
      if (notifier != null)
      {
        notifier.ObjectChanged += new EventHandler(this.ObjectChangedHandler);
      }
      else
      {
        // An existing object with no stored record is serialized now. A New slot keeps what was
        // passed, which is null from the constructor.
        if (librarySnapshot == null && this.state != ObjectState.New)
        {
          snapshot = new BinaryObject(this);
        }
        else
        {
          snapshot = librarySnapshot;
        }
      }

      objectSpace.StartTracking(this);
    }
    #endregion

    #region Internal methods

    /// <summary>
    /// Called after a save. Deleted slots stop tracking and release the instance. Other slots
    /// refresh the snapshot if one is in use or the slot was new, then become Unchanged.
    /// </summary>
    internal void AcceptChanges()
    {
      if (this.IsDeleted)
      {
        EndTracking();
        return;
      }

      if (snapshot != null || this.state == ObjectState.New)
      {
        snapshot = new BinaryObject(this);
      }

      state = ObjectState.Unchanged;
    }

    /// <summary>
    /// The deleting flag stops cycles: if A cascades to B and B back to A, the second call on A
    /// returns at once. State becomes Deleted only after the cascade succeeds; an exception leaves
    /// the state as it was and the flag cleared.
    /// </summary>
    internal void Delete()
    {
      if (deleting || this.IsDeleted)
      {
        return;
      }

      deleting = true;

      try
      {
        this.DoCascadeDelete();
        this.state = ObjectState.Deleted;
      }
      finally
      {
        deleting = false;
      }
    }

    /// <summary>
    /// Layout is id|class id|version, for example 12|3|2; Parse reads the same layout.
    /// </summary>
    internal string GetHeader()
    {
      return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}", this.Id, this.ClassId, this.Version);
    }

    /// <summary>
    /// The snapshot comparison runs only for loaded, tracked, Unchanged slots whose class does not
    /// support change tracking. Any difference marks the slot Modified.
    /// </summary>
    internal ObjectState GetState()
    {
      if (this.HasInstance && this.ShouldTrackChanges && state == ObjectState.Unchanged && 
        !classElement.SupportsChangeTracking && !BinaryObject.IsSameContent(snapshot, new BinaryObject(this)))
      {
        EnsureModified();
      }

      return state;
    }

    /// <summary>
    /// Splits the header on '|' into id, class id and version, parsed with invariant culture.
    /// Missing or non-numeric parts throw.
    /// </summary>
    internal static ObjectSlot Parse(ObjectSpace objectSpace, string value, long position, long length, long capacity)
    {
      if (value == null) throw new ArgumentNullException("value");
      string[] headerParts = value.Split(headerSeparator);
      int id = int.Parse(headerParts[0], CultureInfo.InvariantCulture);
      int classId = int.Parse(headerParts[1], CultureInfo.InvariantCulture);
      int version = int.Parse(headerParts[2], CultureInfo.InvariantCulture);

      return new ObjectSlot(objectSpace, id, classId, version, position, length, capacity);
    }

    internal void Release()
    {
      this.classElement = null;
      this.instance = null;
      this.objectSpace = null;
    }

    internal void UpdateChunkData(long position, long length, long capacity)
    {
      this.position = position;
      this.length = length;
      this.capacity = capacity;
    }
    #endregion

    #region Object overrides

    public override bool Equals(object obj)
    {
      ObjectSlot other = obj as ObjectSlot;
      if (other == null) return false;
      return other.Id == this.Id;
    }

    public override int GetHashCode()
    {
      return id;
    }
    #endregion

    #region Internal properties

    internal long Capacity
    {
      get { return capacity; }
    }

    internal ClassElement ClassElement
    {
      get { return classElement; }
    }

    internal int ClassId
    {
      get { return classId; }
    }

    internal bool HasInstance
    {
      get { return instance != null; }
    }

    /// <summary>
    /// Loads the instance on first access; this deserializes it and may load referenced objects
    /// too.
    /// </summary>
    internal object Instance
    {
      get 
      {
        this.EnsureInstance();  
        return instance;
      }
    }

    internal bool IsDeleted
    {
      get { return this.state == ObjectState.Deleted; }
    }

    internal ObjectSpace ObjectSpace
    {
      get { return objectSpace; }
    }

    internal long Length
    {
      get { return length; }
    }

    internal long Position
    {
      get { return position; }
    }

    /// <summary>
    /// Change tracking is on only in ReadWrite access mode.
    /// </summary>
    internal bool ShouldTrackChanges
    {
      get { return objectSpace.ConnectionSettings.AccessMode == ObjectLibraryAccessMode.ReadWrite; }
    }

    internal int Version
    {
      get { return version; }
    }
    #endregion

    #region Public properties

    public int Id
    {
      get { return id; }
    }

    public Type MappedType
    {
      get { return ClassElement.MappedType; }
    }
    #endregion

  }
}
