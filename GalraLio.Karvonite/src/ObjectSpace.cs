using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using GalraLio.Karvonite.Mapping;

namespace GalraLio.Karvonite
{
    ///<summary>
    ///Manages persistent objects in both memory and an object library.
    ///</summary>
    public class ObjectSpace
    {
        Dictionary<object, ObjectGraph> cachedGraphs = new Dictionary<object, ObjectGraph>();
        ObjectLibraryConnectionSettings connectionSettings;
        /// <summary>
        /// This holds objects already visited during the current EnsureChanges pass, keyed by
        /// instance.
        /// </summary>
        Dictionary<object, ObjectSlot> ensuredObjects = new Dictionary<object, ObjectSlot>();
        bool ensuringChanges;
        bool loading;
        Model model;
        ObjectLibrary objectLibrary;
        static readonly string objectLibraryExtension = "kvtlibrary";
        bool saving;
        /// <summary>
        /// All known slots, keyed by id. This includes slots read from the library index and slots
        /// marked deleted but not yet saved.
        /// </summary>
        Dictionary<int, ObjectSlot> slots = new Dictionary<int, ObjectSlot>();
        /// <summary>
        /// Slots keyed by their instance. Only these take part in change detection and lookup by
        /// object.
        /// </summary>
        Dictionary<object, ObjectSlot> trackedSlots = new Dictionary<object, ObjectSlot>();

        ///<summary>
        ///Occurs after the object space becomes active or inactive.
        ///</summary>
        public event EventHandler ActiveChanged;

        ///<summary>
        ///Occurs when an object is registered in the object space.
        ///</summary>
        public event EventHandler<ObjectEventArgs> ObjectAdded;
        ///<summary>
        ///Occurs when an object is loaded.
        ///</summary>
        public event EventHandler<ObjectEventArgs> ObjectLoaded;
        ///<summary>
        ///Occurs when an object is scheduled for deletion.
        ///</summary>
        public event EventHandler<ObjectEventArgs> ObjectRemoved;
        ///<summary>
        ///Creates an object space based on the specified domain model file. This constructor does not
        ///specify an object library.
        ///</summary>
        public ObjectSpace(string modelFileName) : this(modelFileName, null) { }
        ///<summary>
        ///Creates an object space based on the specified domain model file and object library. This
        ///constructor allows both reading from and writing to the object library.
        ///</summary>
        public ObjectSpace(string modelFileName, string objectLibraryFileName) : this(modelFileName, objectLibraryFileName, ObjectLibraryAccessMode.ReadWrite) { }
        ///<summary>
        ///Creates an object space based on the specified domain model file, object library, and
        ///persmission.
        ///</summary>
        public ObjectSpace(string modelFileName, string objectLibraryFileName, ObjectLibraryAccessMode accessMode)
        {
            if (modelFileName == null)
                throw new ArgumentNullException("modelFileName");
            model = new Model(this, modelFileName);
            // A null or empty library name leaves ConnectionSettings unset. It must be assigned
            // before Active can be set to true.
            if (!string.IsNullOrEmpty(objectLibraryFileName))
                ConnectionSettings = new ObjectLibraryConnectionSettings(objectLibraryFileName, accessMode);
        }
        
        /// <summary>
        /// Every changed slot is accepted before any deleted slot is dropped. Deleted slots are
        /// first collected into a separate list, so the session's own collection is never read
        /// while slots are being released.
        /// </summary>
        void AcceptChanges(SaveSession session)
        {
            foreach (ObjectSlot slot in session.ChangedSlots)
                slot.AcceptChanges();
            List<ObjectSlot> deletedSlots = new List<ObjectSlot>();
            foreach (ObjectSlot slot in session.ChangedSlots)
                if (slot.IsDeleted)
                    deletedSlots.Add(slot);
            foreach (ObjectSlot slot in deletedSlots)
            {
                // A deleted slot leaves both dictionaries (slot.AcceptChanges already ended its
                // tracking), so neither FindObject nor GetObjectState can find it after the save.
                slots.Remove(slot.Id);
                slot.Release();
            }
        }

        /// <summary>
        /// This returns only the slots newly created by this call. Objects in the graph that
        /// already have a slot are marked as visited but not returned. An empty result means
        /// nothing new was registered.
        /// </summary>
        IEnumerable<ObjectSlot> AddCore(object obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            List<ObjectSlot> result = new List<ObjectSlot>();
            // During EnsureChanges, an object already reached from another changed object is not
            // walked again. Shared subgraphs are visited once per pass.
            if (ensuringChanges && ensuredObjects.ContainsKey(obj))
                return result;
            if (model.Classes.Contains(obj.GetType()) == false)
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The type '{0}' is not defined in the domain model.", obj.GetType()));
            ObjectGraph graph = new ObjectGraph(this, obj);
            foreach (ObjectGraphItem item in graph.Items)
            {
                // This lookup reads trackedSlots only. A slot created below is found here later
                // only after StartTracking has been called for it.
                ObjectSlot slot = GetSlot(item.Instance);
                if (slot == null)
                {
                    // The id comes from the library. GetNextId throws if the id is already present
                    // in slots.
                    slot = new ObjectSlot(this, GetNextId(), item.ClassElement.Id, item.Instance);
                    slots.Add(slot.Id, slot);
                    result.Add(slot);
                    EventHandler<ObjectEventArgs> objectAdded = ObjectAdded;
                    if (objectAdded != null)
                        objectAdded(this, new ObjectEventArgs(item.Instance));
                }
                // Entries are added only during EnsureChanges, which removes them when it finishes.
                if (ensuringChanges && ensuredObjects.ContainsKey(item.Instance) == false)
                    ensuredObjects.Add(item.Instance, slot);
            }
            return result;
        }

        void CheckCanWrite()
        {
            if (objectLibrary.CanWrite == false)
                throw new InvalidOperationException("The object library is read-only.");
        }

        void CheckConnectionSettings()
        {
            if (ConnectionSettings == null)
                throw new InvalidOperationException("The ConnectionSettings property is not specified.");
        }

        /// <summary>
        /// Both slot maps are emptied, so no instance from the closed library stays registered.
        /// </summary>
        void Close()
        {
            objectLibrary.Close();
            slots.Clear();
            trackedSlots.Clear();
        }

        /// <summary>
        /// This is an iterator. The active check and the argument checks run when enumeration
        /// starts, not when the method is called.
        /// </summary>
        IEnumerable<ObjectSlot> EnumerateSlots(Type type, Polymorphism polymorphism)
        {
            CheckActive();
            if (type == null)
                throw new ArgumentNullException("type");
            // The range test relies on Enabled and Disabled being the lowest and highest defined
            // values.
            if (polymorphism < Polymorphism.Enabled || polymorphism > Polymorphism.Disabled)
                throw new ArgumentOutOfRangeException("polymorphism");
            foreach (ObjectSlot slot in slots.Values)
            {
                if (slot.IsDeleted)
                    continue;
                // Disabled matches the exact mapped type only. Enabled also matches subclasses and
                // implemented interfaces, through IsAssignableFrom.
                if (polymorphism == Polymorphism.Disabled)
                {
                    if (type != slot.ClassElement.MappedType)
                        continue;
                    yield return slot;
                }
                else if (polymorphism == Polymorphism.Enabled)
                {
                    if (type.IsAssignableFrom(slot.ClassElement.MappedType) == false)
                        continue;
                    yield return slot;
                }
            }
        }
        
        /// <summary>
        /// Ids are unique among the current slots. A collision throws instead of overwriting an
        /// existing slot.
        /// </summary>
        int GetNextId()
        {
            int id = objectLibrary.GetNextId();
            if (slots.ContainsKey(id))
                throw new InvalidOperationException("A duplicated id detected.");
            return id;
        }

        void OnActiveChanged(EventArgs e)
        {
            EventHandler activeChanged = ActiveChanged;
            if (activeChanged != null)
                activeChanged(this, e);
        }

        /// <summary>
        /// The ConnectionSettings check must come first. A null setting also means objectLibrary is
        /// null.
        /// </summary>
        void Open()
        {
            if (ConnectionSettings == null)
                throw new InvalidOperationException("Cannot open an object library without specifying the ConnectionSettings property.");
            List<ObjectSlot> objectIndex = objectLibrary.Open();
            // The old slot dictionary is replaced, not cleared, and is presized to the number of
            // index entries.
            slots = new Dictionary<int, ObjectSlot>(objectIndex.Count);
            foreach (ObjectSlot slot in objectIndex)
            {
                ClassElement classElement = model.Classes.Find(slot.ClassId);
                // Index entries whose class id is not in the model, or whose mapped type is
                // abstract or generic, stay in the library but are not reachable through this
                // space.
                if (classElement == null)
                    continue;
                if (classElement.MappedType.IsAbstract || classElement.MappedType.IsGenericType)
                    continue;
                slots.Add(slot.Id, slot);
            }
        }
        
        internal void CheckActive()
        {
            if (!Active)
                throw new InvalidOperationException("ObjectSpace not active.");
        }

        internal void EndTracking(ObjectSlot slot)
        {
            trackedSlots.Remove(slot.Instance);
        }

        internal BinaryObject GetBinaryObject(ObjectSlot slot)
        {
            return objectLibrary.GetBinaryObject(slot);
        }

        /// <summary>
        /// Only tracked slots are inspected. Slots that exist in slots but are not tracked never
        /// count as changes.
        /// </summary>
        internal IEnumerable<ObjectSlot> GetChangedSlots()
        {
            foreach (ObjectSlot slot in trackedSlots.Values)
                if (slot.GetState() != ObjectState.Unchanged)
                    yield return slot;
        }

        internal ObjectSlot GetSlot(int id)
        {
            ObjectSlot slot;
            slots.TryGetValue(id, out slot);
            return slot;
        }

        /// <summary>
        /// This returns null for an object that is not tracked. It does not check Active.
        /// </summary>
        internal ObjectSlot GetSlot(object obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            ObjectSlot slot;
            trackedSlots.TryGetValue(obj, out slot);
            return slot;
        }

        internal void NotifyObjectLoaded(object obj)
        {
            EventHandler<ObjectEventArgs> objectLoaded = ObjectLoaded;
            if (objectLoaded != null)
                objectLoaded(this, new ObjectEventArgs(obj));
        }

        internal ObjectLibrary ObjectLibrary
        {
            get { return objectLibrary; }
        }

        internal int SlotCount
        {
            get { return slots.Count; }
        }

        internal IEnumerable<ObjectSlot> Slots
        {
            get { return slots.Values; }
        }

        internal void StartTracking(ObjectSlot slot)
        {
            trackedSlots.Add(slot.Instance, slot);
        }

        ///<summary>
        ///Gets or sets a value that determines whether the object space is connected to its object
        ///library.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///Trying to activate the object space without defining <see cref="ConnectionSettings" />.
        ///</exception>
        public bool Active
        {
            // This reports false while no ConnectionSettings are set, because objectLibrary is
            // null then.
            get
            {
                if (objectLibrary == null)
                    return false;
                return objectLibrary.State == ObjectLibraryState.Open;
            }
            set
            {
                // Setting the current value does nothing and raises no ActiveChanged.
                if (value == Active)
                    return;
                if (value)
                    Open();
                else
                    Close();
                OnActiveChanged(EventArgs.Empty);
            }
        }
        ///<summary>
        ///Registers the specified instance of a persistent capable class in the object space and 
        ///the entire object graph belonging to the instance.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///The object space does not have write permission on the object library.
        ///</exception>
        ///<exception cref="ArgumentException">
        ///The type of the specified instance is not defined in the domain model.
        ///</exception>
        public void Add(object obj)
        {
            CheckActive();
            CheckCanWrite();
            AddCore(obj);
        }

        ///<summary>
        ///Gets or sets the connection settings to the object library.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///Trying to set this property while the object space is active.
        ///</exception>
        public ObjectLibraryConnectionSettings ConnectionSettings
        {
            get { return connectionSettings; }
            set
            {
                if (Active)
                    throw new InvalidOperationException("The ConnectionSettings property can be set only while the ObjectSpace is not active.");
                // Only a different settings instance replaces the library object. Assigning the
                // same instance again keeps the existing library.
                if (value != connectionSettings)
                {
                    connectionSettings = value;
                    // Null drops the library, which leaves the space inactive and unable to
                    // activate.
                    objectLibrary = value == null ? null : new LTObjectLibrary(this);
                }
            }
        }

        ///<summary>
        ///Creates the object library with the current <see cref="ConnectionSettings" />.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///<see cref="ConnectionSettings" /> is not specified.
        ///</exception>
        ///<exception cref="IOException">
        ///An I/O error occurs while creating the object library.
        ///</exception>
        public void CreateObjectLibrary()
        {
            CheckConnectionSettings();
            objectLibrary.Create();
        }

        ///<summary>
        ///Deletes the object library  with the current <see cref="ConnectionSettings" />.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///<see cref="ConnectionSettings" /> is not specified.
        ///</exception>
        ///<exception cref="IOException">
        ///An I/O error occurs while deleting the object library.
        ///</exception>
        public void DeleteObjectLibrary()
        {
            CheckConnectionSettings();
            objectLibrary.Delete();
        }

        ///<summary>
        ///Inspects persistent objects in the object space and performs the following tasks.
        ///<list type="bullet">
        ///<item>
        ///Finds objects that are not already registered in the object space
        ///but are referred to from the path of another persistent object. Then registers
        ///such objects in the object space (<see cref="Add" />).
        ///</item>
        ///</list>
        ///</summary>
        public void EnsureChanges()
        {
            // This guards against re-entry. AddCore can raise ObjectAdded, and a handler that
            // calls back into this method returns at once.
            if (ensuringChanges)
                return;
            ensuringChanges = true;
            try
            {
                // GetChangedSlots is lazy and reads trackedSlots. Copying it first keeps the walk
                // stable while AddCore creates new slots.
                List<ObjectSlot> changedSlots = new List<ObjectSlot>(GetChangedSlots());
                Dictionary<int, object> added = new Dictionary<int, object>();
                foreach (ObjectSlot slot in changedSlots)
                {
                    // A class without domain types has no references to follow, so its graph is
                    // not walked. Slots created earlier in this pass are not walked again.
                    if (added.ContainsKey(slot.Id) == false && slot.ClassElement.HasDomainTypes)
                        foreach (ObjectSlot newSlot in AddCore(slot.Instance))
                            if (added.ContainsKey(newSlot.Id) == false)
                                added.Add(newSlot.Id, newSlot.Instance);
                }
            }
            finally
            {
                // The set of visited objects lives for one pass only. It is cleared even when
                // AddCore throws, so the next pass starts from nothing.
                ensuredObjects.Clear();
                ensuringChanges = false;
            }
        }

        ///<summary>
        ///Returns the object by the specified id, if the object is registered in the object
        ///space; otherwise, null.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///The object space is not active.
        ///</exception>
        public object FindObject(int id)
        {
            CheckActive();
            ObjectSlot slot = GetSlot(id);
            if (slot == null)
                return null;
            return slot.Instance;
        }

        ///<summary>
        ///Returns the collection of all objects whose states are not <see cref="ObjectState.Unchanged" />.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///The object space is not active.
        ///</exception>
        public object[] GetChanges()
        {
            CheckActive();
            List<ObjectSlot> items = new List<ObjectSlot>(GetChangedSlots());
            object[] results = new object[items.Count];
            for (int i = 0; i < items.Count; i++)
                results[i] = items[i].Instance;
            return results;
        }

        ///<summary>
        ///Returns the number of all objects in the object space.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///The object space is not active.
        ///</exception>
        public int GetObjectCount()
        {
            CheckActive();
            int result = 0;
            foreach (ObjectSlot slot in slots.Values)
                if (slot.IsDeleted == false)
                    result++;
            return result;
        }

        ///<summary>
        ///Returns the number of all objects of the given type and polymorphism of objects in the
        ///object space.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///The object space is not active.
        ///</exception>
        ///<exception cref="ArgumentNullException">
        ///The specified <paramref name="type" /> is null.
        ///</exception>
        ///<exception cref="ArgumentOutOfRangeException">
        ///The specified <paramref name="polymorphism" /> is not defined.
        ///</exception>
        public int GetObjectCount(Type type)
        {
            // Subclasses are counted as well.
            return GetObjectCount(type, Polymorphism.Enabled);
        }

        ///<summary>
        ///Returns the number of all objects of the given type and polymorphism of objects in the
        ///object space.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///The object space is not active.
        ///</exception>
        ///<exception cref="ArgumentNullException">
        ///The specified <paramref name="type" /> is null.
        ///</exception>
        ///<exception cref="ArgumentOutOfRangeException">
        ///The specified <paramref name="polymorphism" /> is not defined.
        ///</exception>
        public int GetObjectCount(Type type, Polymorphism polymorphism)
        {
            int result = 0;
            foreach (ObjectSlot slot in EnumerateSlots(type, polymorphism))
                result++;
            return result;
        }

        ///<summary>
        ///Returns the id of the specified object, if it is registered in the object space;
        ///otherwise, zero.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///The object space is not active.
        ///</exception>
        ///<exception cref="ArgumentNullException">
        ///The specified object is null.
        ///</exception>
        public int GetObjectId(object obj)
        {
            // Zero is the result for an unregistered object.
            CheckActive();
            ObjectSlot slot = GetSlot(obj);
            if (slot == null)
                return 0;
            return slot.Id;
        }

        ///<summary>
        ///Returns the collection of all objects of the given type and polymorphism in the object space.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///The object space is not active.
        ///</exception>
        ///<exception cref="ArgumentNullException">
        ///The specified <paramref name="type" /> is null.
        ///</exception>
        ///<exception cref="ArgumentOutOfRangeException">
        ///The specified <paramref name="polymorphism" /> is not defined.
        ///</exception>
	    public object[] GetObjects(Type type)
        {
            // Instances of subclasses are included.
            return GetObjects(type, Polymorphism.Enabled);
        }

        ///<summary>
        ///Returns the collection of all objects of the given type and polymorphism in the object space.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///The object space is not active.
        ///</exception>
        ///<exception cref="ArgumentNullException">
        ///The specified <paramref name="type" /> is null.
        ///</exception>
        ///<exception cref="ArgumentOutOfRangeException">
        ///The specified <paramref name="polymorphism" /> is not defined.
        ///</exception>
        public object[] GetObjects(Type type, Polymorphism polymorphism)
        {
            List<object> result = new List<object>();
            foreach (ObjectSlot slot in EnumerateSlots(type, polymorphism))
                result.Add(slot.Instance);
            return result.ToArray();
        }

        ///<summary>
        ///Returns the state of the specified object. Throws an
        ///<see cref="ArgumentNullException" /> exception if the specified object is null.
        ///</summary>
        ///<exception cref="ArgumentNullException">
        ///The specified object is null.
        ///</exception>
        public ObjectState GetObjectState(object obj)
        {
            // This neither requires an active space nor checks the model. Any untracked object
            // reports Unknown.
            ObjectSlot slot = GetSlot(obj);
            if (slot == null)
                return ObjectState.Unknown;
            else
                return slot.GetState();
        }

        ///<summary>
        ///Returns true if the object space has changes; otherwise, false.
        ///</summary>
        public bool HasChanges()
        {
            // This stops at the first changed slot and does not require an active space.
            foreach (ObjectSlot slot in trackedSlots.Values)
                if (slot.GetState() != ObjectState.Unchanged)
                    return true;
            return false;
        }

        ///<summary>
        ///Initializes persistent objects in the object space. No progress report will be produced.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///The object space is not active.
        ///</exception>
        public void Load()
        {
            Load(null);
        }

        ///<summary>
        ///Initializes persistent objects in the object space and reports the progress while performing
        ///the task.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///The object space is not active.
        ///</exception>
        public void Load(IProgress progress)
        {
            CheckActive();
            // A nested Load started while a load is running returns without doing anything.
            if (loading)
                return;
            loading = true;
            try
            {
                // The total given to the progress manager counts every slot the loop visits,
                // deleted ones too.
                ProgressManager manager = null;
                if (progress != null)
                    manager = new ProgressManager(progress, slots.Count);
                int cycle = 0;
                foreach (ObjectSlot slot in Slots)
                {
                    cycle++;
                    if (manager != null && manager.Update(cycle) == ProgressResult.Cancel)
                        break;
                    // The value is discarded. Reading Instance is the only work done for each
                    // slot.
                    object obj = slot.Instance;
                }
            }
            finally
            {
                loading = false;
            }
        }

        ///<summary>
        ///Returns the domain model.
        ///</summary>
        public Model Model
        {
            get { return model; }
        }

        ///<summary>
        ///Gets the object library extension. Use this extension in a file dialog box.
        ///</summary>
        public static string ObjectLibraryExtension
        {
            get { return objectLibraryExtension; }
        }

        ///<summary>
        ///Returns true if the object library exists with the current <see cref="ConnectionSettings" />;
        ///otherwise, false.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///<see cref="ConnectionSettings" /> is not specified.
        ///</exception>
        ///<exception cref="IOException">
        ///An I/O error occurs while evaluating the existence of the object library.
        ///</exception>
        public bool ObjectLibraryExists()
        {
            CheckConnectionSettings();
            return objectLibrary.Exists();
        }

        ///<summary>
        ///Schedules an object to be deleted from the object library after the next <see cref="SaveChanges">save</see>.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///The object space is not active.<br />
        ///--or--<br />
        ///The object space does not have write permission on the
        ///object library.
        ///</exception>
        /// <exception cref="ArgumentNullException">
        ///The specified object is null.
        ///</exception>
        public bool Remove(object obj)
        {
            CheckActive();
            CheckCanWrite();
            // Only tracked objects can be removed. An untracked object returns false and raises no
            // event.
            ObjectSlot slot = GetSlot(obj);
            if (slot == null)
                return false;
            // The slot stays in both maps until the next save. At that point AcceptChanges drops
            // it.
            slot.Delete();
            EventHandler<ObjectEventArgs> objectRemoved = ObjectRemoved;
            if (objectRemoved != null)
                objectRemoved(this, new ObjectEventArgs(obj));
            return true;
        }

        ///<summary>
        ///Schedules an objects to be deleted from the object library after the next <see cref="SaveChanges">save</see>.
        ///</summary>
        /// <exception cref="InvalidOperationException">
        ///The object space is not active.<br />
        ///--or--<br />
        ///The object space does not have write permission on the
        ///object library.
        ///</exception>
        ///<exception cref="ArgumentNullException">
        ///The specified <paramref name="type" /> is null.
        ///</exception>
        ///<exception cref="ArgumentOutOfRangeException">
        ///The specified <paramref name="polymorphism" /> is not defined.
        ///</exception>
        public int RemoveAll(Type type)
        {
            // Instances of subclasses are removed as well.
            return RemoveAll(type, Polymorphism.Enabled);
        }

        ///<summary>
        ///Schedules an objects to be deleted from the object library after the next <see cref="SaveChanges">save</see>.
        ///</summary>
        /// <exception cref="InvalidOperationException">
        ///The object space is not active.<br />
        ///--or--<br />
        ///The object space does not have write permission on the
        ///object library.
        ///</exception>
        ///<exception cref="ArgumentNullException">
        ///The specified <paramref name="type" /> is null.
        ///</exception>
        ///<exception cref="ArgumentOutOfRangeException">
        ///The specified <paramref name="polymorphism" /> is not defined.
        ///</exception>
        public int RemoveAll(Type type, Polymorphism polymorphism)
        {
            CheckActive();
            CheckCanWrite();
            // The objects are copied first, so marking slots deleted does not disturb the
            // enumeration.
            ArrayList removedItems = new ArrayList();
            foreach (object obj in GetObjects(type, polymorphism))
                removedItems.Add(obj);
            foreach (object obj in removedItems)
                Remove(obj);
            // This counts every object found, including any for which Remove returned false.
            return removedItems.Count;
        }

        ///<summary>
        ///Saves all changes in the object space to the object library. No progress report will be
        ///produced.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///The object space is not active.<br />
        ///--or--<br />
        ///The object space does not have write permission on the
        ///object library.
        ///</exception>
        public void SaveChanges()
        {
            SaveChanges(null);
        }

        ///<summary>
        ///Saves all changes in the object space to the object library and reports the progress while
        ///performing the task.
        ///</summary>
        ///<exception cref="InvalidOperationException">
        ///The object space is not active.<br />
        ///--or--<br />
        ///The object space does not have write permission on the
        ///object library.
        ///</exception>
        public void SaveChanges(IProgress progress)
        {
            // This check comes before CheckActive, so a nested call made while a save is running
            // returns silently instead of throwing.
            if (saving)
                return;
            CheckActive();
            CheckCanWrite();
            saving = true;
            try
            {
                // This must run before the snapshot below. Objects that became reachable from
                // changed objects get their slots here, so they are written in the same session.
                EnsureChanges();
                // The snapshot is taken once. Slots that change while the library is updating are
                // not part of this session.
                List<ObjectSlot> changedSlots = new List<ObjectSlot>(GetChangedSlots());
                SaveSession session = new SaveSession(changedSlots, progress);
                objectLibrary.Update(session);
                // This runs only after Update returns. If Update throws or the save was
                // cancelled, every slot keeps its changed state and a later SaveChanges writes it
                // again.
                if (!session.Cancelled)
                    AcceptChanges(session);
            }
            finally
            {
                saving = false;
            }
        }
    }
}
