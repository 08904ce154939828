/*
 * Holds reference data loaded from XML: entity objects built by reflection from record attributes
 * and kept by type and id, plus time-scheduled override patches and shared common values. Loading
 * reads reference, table, records and record nodes, either all at once or spread over frames as
 * coroutines, creating or updating entities and filing each new one under its concrete class and
 * its base classes. A post-load pass then clears every entity's cache and has each entity cache
 * again through this object. Override files are parsed separately into a patching schedule;
 * lookups return the value from the latest ongoing patch for an id and property, or the caller's
 * default.
 */
using Zenmetor.AOps;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Zenmetor.AOps.Coroutines;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// A lookup by type also sees entities of subclasses, because AddRef files each new entity
    /// under its concrete class and every ancestor except System.Object.
    /// </summary>
    [Serializable]
    public class Reference : IClientRuntimeReference, Model.IReference
    {
        /// <summary>
        /// Set only by ParsePatchingSchedule, which replaces it on each call; while it is null,
        /// GetPatchForProperty returns null and every override lookup yields the caller's default.
        /// </summary>
        public PatchingSchedule<ReferencePatch> patchingSchedule { get; protected set; }

        /// <summary>
        /// Creates every container the loaders and lookups assume is non-null; coroutineStarter is
        /// marked NonSerialized and is set only here.
        /// </summary>
        public Reference()
        {
            overriddenProperties = new Dictionary<string, HashSet<string>>();
            _refClassPropertyCache = new Dictionary<Type, Dictionary<string, PropertyInfo>>();
            _refClassFieldCache = new Dictionary<Type, Dictionary<string, FieldInfo>>();
            _attributesCache = new Dictionary<string, string>();
            coroutineStarter = new CoroutineStarter();
            refs = new Dictionary<Type, Dictionary<string, Model.EntityRef>>();
            refsAsLists = new Dictionary<Type, object>();
            _commonValues = new Dictionary<string, Model.ICommonValue>();
        }

        private class Logger : LoggerSingleton<Reference.Logger>
        {
            public Logger()
            {
                SetLoggerName("Reference");
            }
        }

        /// <summary>
        /// Drops loaded entities and common values but keeps the patching schedule,
        /// overriddenProperties and the reflection caches. refs is replaced rather than cleared, so
        /// a dictionary earlier handed out by GetRefDict keeps its entries.
        /// </summary>
        public void Reset()
        {
            refs = new Dictionary<Type, Dictionary<string, Model.EntityRef>>();
            refsAsLists.Clear();
            
            // Each common value is invalidated before the map is emptied, so objects callers still
            // hold from GetCommonValue are marked invalid; a later GetCommonValue with the same id
            // builds a new one.
            foreach (var value in _commonValues)
            {
                value.Value.Invalidate();
            }
            
            _commonValues.Clear();
        }

        /// <summary>
        /// Builds the list lazily from refs and caches it in refsAsLists, so later calls return the
        /// same List instance until Reset or a parse clears that cache. A type with no entities
        /// gets an empty list that is cached too; the parse methods clear refsAsLists at the end so
        /// such lists are rebuilt from the new data.
        /// </summary>
        public List<T> GetAll<T>() where T : Model.EntityRef
        {
            object list = null;
            Type t = typeof(T);
            if (!refsAsLists.TryGetValue(t, out list))
            {
                Dictionary<string, Model.EntityRef> dict = null;
                if (refs.TryGetValue(t, out dict))
                {
                    // The cast holds because refs[t] only contains entities that AddRef filed
                    // under t, which are instances of t or of a subclass.
                    list = dict.Values.Cast<T>().ToList<T>();
                }
                else
                {
                    list = new List<T>();
                }
                refsAsLists[t] = list;
            }
            
            return (List<T>)list;
        }

        /// <summary>
        /// Gives the same result as Find&lt;T&gt;, including null when the type or the id is
        /// unknown.
        /// </summary>
        public T Get<T>(string id) where T : Model.EntityRef
        {
            T refEntity = Find<T>(id);
            if (refEntity == null)
            {
                return null;
            }

            return refEntity;
        }

        /// <summary>
        /// Looks only in the dictionary for T; an entity of a subclass is found because AddRef also
        /// filed it under T. Ids match exactly, with the default string comparer.
        /// </summary>
        public T Find<T>(string id) where T : Model.EntityRef
        {
            Dictionary<string, Model.EntityRef> dict = null;
            if (refs.TryGetValue(typeof(T), out dict))
            {
                Model.EntityRef refEntity = null;
                if (dict.TryGetValue(id, out refEntity))
                {
                    return (T)refEntity;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so changes made through it affect Find
        /// and any list GetAll builds later; null when nothing of type T was loaded.
        /// </summary>
        public Dictionary<string, Model.EntityRef> GetRefDict<T>() where T : Model.EntityRef
        {
            Dictionary<string, Model.EntityRef> dict = null;
            if (refs.TryGetValue(typeof(T), out dict))
            {
                return dict;
            }
            return null;
        }

        /// <summary>
        /// Goes through GetAll&lt;T&gt;, so the cached list for T is filled as a side effect.
        /// </summary>
        public List<string> GetAllIds<T>() where T : Model.EntityRef
        {
            List<string> ids = new List<string>();
            foreach (T entity in GetAll<T>())
            {
                ids.Add(entity.id);
            }
            return ids;
        }

        /// <summary>
        /// DeserializeAttribute returns null after logging when parsing fails; the exception raised
        /// here carries the record id, the member name and the raw text.
        /// </summary>
        private void DeserializeField(Model.EntityRef entity, string value, string refId, FieldInfo field)
        {
            object attributeValue = DeserializeAttribute(value, field.FieldType, refId);
            // This checks the parsed result, so a value that fails to parse throws as
            // DeserializeProperty does.
            if (attributeValue != null)
            {
                field.SetValue(entity, attributeValue);
            }
            else
            {
                throw new Exception(string.Format("Cannot import field/property value in {0}.{1}={2}", 
                                                                                        refId, 
                                                                                        field.Name, 
                                                                                        value));
            }
        }

        /// <summary>
        /// Same contract as DeserializeField, applied through PropertyInfo.SetValue with no index
        /// arguments.
        /// </summary>
        private void DeserializeProperty(Model.EntityRef entity, string value, string refId, PropertyInfo pi)
        {
            object attributeValue = DeserializeAttribute(value, pi.PropertyType, refId);
            if (attributeValue != null)
            {
                pi.SetValue(entity, attributeValue, null);
            }
            else
            {
                throw new Exception(string.Format("Cannot import field/property value in {0}.{1}={2}", 
                                                                                        refId, 
                                                                                        pi.Name, 
                                                                                        value));
            }
        }

        #region Load and playing with Refernce

        /// <summary>
        /// Copies every attribute of the current element into the dictionary after clearing it,
        /// then moves the reader back to the element so the following ReadToNextSibling or
        /// ReadToDescendant starts from the element and not from its last attribute. The result is
        /// false for an element without attributes; callers ignore it.
        /// </summary>
        private bool ReadAttributes(XmlReader reader, Dictionary<string, string> attributes)
        {
            attributes.Clear();
            if (reader.MoveToFirstAttribute())
                do
                {
                    attributes.Add(reader.Name, reader.Value);
                }
                while (reader.MoveToNextAttribute());
            return reader.MoveToElement();
        }

        /// <summary>
        /// Memoises Type.GetField by type and name. GetField with only a name finds public members,
        /// and names match case-sensitively. Misses are not stored, so an attribute that maps to a
        /// property repeats this GetField call for every record.
        /// </summary>
        private FieldInfo GetCachedFieldInfo(Type type, string fieldName)
        {
            Dictionary<string, FieldInfo> fieldInfoForType = null;
            FieldInfo cachedFieldInfo = null;
            if (!_refClassFieldCache.TryGetValue(type, out fieldInfoForType)
                || !fieldInfoForType.TryGetValue(fieldName, out cachedFieldInfo))
            {
                cachedFieldInfo = type.GetField(fieldName);
                if (cachedFieldInfo != null)
                {
                    if (fieldInfoForType == null)
                    {
                        fieldInfoForType = new Dictionary<string, FieldInfo>();
                        _refClassFieldCache.Add(type, fieldInfoForType);
                    }
                    fieldInfoForType.Add(fieldName, cachedFieldInfo);
                }
            }
            
            return cachedFieldInfo;
        }
        
        /// <summary>
        /// Same scheme as GetCachedFieldInfo for properties; callers use it only after the field
        /// lookup has missed.
        /// </summary>
        private PropertyInfo GetCachedPropertyInfo(Type type, string propertyName)
        {
            Dictionary<string, PropertyInfo> properyInfoForType = null;
            PropertyInfo cachedPropertyInfo = null;
            if (!_refClassPropertyCache.TryGetValue(type, out properyInfoForType)
                || !properyInfoForType.TryGetValue(propertyName, out cachedPropertyInfo))
            {
                cachedPropertyInfo = type.GetProperty(propertyName);
                if (cachedPropertyInfo != null)
                {
                    if (properyInfoForType == null)
                    {
                        properyInfoForType = new Dictionary<string, PropertyInfo>();
                        _refClassPropertyCache.Add(type, properyInfoForType);
                    }
                    properyInfoForType.Add(propertyName, cachedPropertyInfo);
                }
            }
            
            return cachedPropertyInfo;
        }
        
        /// <summary>
        /// Empties both reflection caches so the next lookups reflect again. ParseTablesRoutine
        /// empties them itself when it finishes; ParseTablesInRow does not.
        /// </summary>
        public void ResetReflectionCache()
        {
            _refClassFieldCache.Clear();
            _refClassFieldCache = new Dictionary<Type, Dictionary<string, FieldInfo>>();
            _refClassPropertyCache.Clear();
            _refClassPropertyCache = new Dictionary<Type, Dictionary<string, PropertyInfo>>();
        }

        /// <summary>
        /// Reads one records element: its refClass attribute names a class in the Model namespace,
        /// and each record child creates or updates one instance of it. Example: refClass "Item"
        /// with a record id "a1" resolves Zenmetor.ContractKiller3.Model.Item, sets the members
        /// named by the record's attributes on a new instance and files it under "a1".
        /// </summary>
        private void ReadRecords(XmlReader reader, Assembly assembly, string tableId)
        {
            string refClassName = reader.GetAttribute("refClass");

            string fullClassName = CLASS_PREFIX + refClassName;
            // The executing assembly is searched, so entity classes must be in the same assembly
            // as this class.
            Type type = assembly.GetType(fullClassName);
            if (type == null)
            {
                throw new Exception(string.Format("Entity class {0} not found in assembly.", fullClassName));
            }
            
            if (!reader.ReadToDescendant("record"))
                return;

            do
            {
                // _attributesCache is reused for every record and ReadAttributes clears it first.
                // Each record needs an id attribute, or the indexer below throws
                // KeyNotFoundException.
                ReadAttributes(reader, _attributesCache);
                string refId = _attributesCache["id"];
                
                Model.EntityRef refEntity = null;
                bool isInserting = false;
                Dictionary<string, Model.EntityRef> dict = null;
                if(!refs.TryGetValue(type, out dict))
                {
                    dict = new Dictionary<string, Model.EntityRef>();
                    refs[type] = dict;
                }
                
                // An id already present for this concrete class is updated in place rather than
                // replaced, which is how a later table or file merges into earlier data; only a
                // new entity gets the back-reference to this object and is filed through AddRef.
                if(!dict.TryGetValue(refId, out refEntity))
                {
                    try
                    {
                        refEntity = (Model.EntityRef) Activator.CreateInstance(type);
                        refEntity.reference = this;
                    }
                    catch (InvalidCastException e)
                    {
                        Debug.Log("Error creating " + type);
                        throw e;
                    }
                    isInserting = true;
                }
                
                // refClass is written on every record, including updates.
                refEntity.refClass = refClassName;
                foreach(KeyValuePair <string, string> entry in _attributesCache)
                {
                    string fieldName = entry.Key;
                    string value = entry.Value;
                    // An empty attribute is skipped, so an update keeps the member's earlier value
                    // and a new entity keeps its constructor default.
                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }

                    FieldInfo field = GetCachedFieldInfo(type, fieldName);
                    if (field != null)
                    {
                        DeserializeField(refEntity, value, refId, field);
                    }
                    else
                    {
                        PropertyInfo pi = GetCachedPropertyInfo(type, fieldName);
                        if (pi != null)
                        {
                            DeserializeProperty(refEntity, value, refId, pi);
                        }
                        else
                        {
                            // Every attribute name, id included, must match a public field or
                            // property of the class; an unknown name throws out of the whole
                            // parse, leaving records read so far in place.
                            throw new Exception(string.Format("Invalid ref field/property: \"{0}\", for refClass \"{1}\"", fieldName, fullClassName));
                        }
                    }
                }
                
                // Filing happens only after all members are set, so an exception partway through a
                // record leaves a new entity unfiled, while an updated entity may already hold
                // some of the new values.
                if (isInserting)
                {
                    AddRef(type, refEntity, refId);
                }                
            } while (reader.ReadToNextSibling("record"));
        }

        /// <summary>
        ///     Parse the XmlReader for reference data.
        ///     Merges the reference data contained in the reader with what already contained in the Reference.
        /// </summary>
        /// <param name="xmlReference">The xml reference.</param>
        public virtual void ParseTablesInRow(Stream xmlReference)
        {

            // Note: For efficiency, there should only be one Assembly.GetExecutingAssembly() call.
            // Move it so that it is only called once. In the past, it was being created with each call
            // to ReadTable, which was an expensive operation!!
            Assembly assembly = Assembly.GetExecutingAssembly();

            // Ignoring comments, whitespace and processing instructions keeps those nodes out of
            // the sibling and descendant searches below; no schema validation is performed.
            XmlReaderSettings _xmlSettings = new XmlReaderSettings();
            _xmlSettings.IgnoreComments = true;
            _xmlSettings.IgnoreWhitespace = true;
            _xmlSettings.IgnoreProcessingInstructions = true;
            _xmlSettings.ValidationType = ValidationType.None;
            _xmlSettings.ValidationFlags = System.Xml.Schema.XmlSchemaValidationFlags.None;

            // Rewinds first, so the stream must be seekable and can be parsed again after an
            // earlier read; ParseTablesRoutine does not rewind.
            xmlReference.Seek(0, SeekOrigin.Begin);
            XmlReader reader = XmlReader.Create(xmlReference, _xmlSettings);

            // The first Read lands on the first node of the document and ReadToNextSibling then
            // searches the nodes after it, so the reference root must follow another top-level
            // node such as the XML declaration that ReferenceMerger writes.
            bool loaded = (reader != null && reader.Read());

            if (loaded
                && reader.ReadToNextSibling("reference")
                && reader.ReadToDescendant("table"))
            {
                do
                {
                    ReadTableInRow(reader, assembly);                    
                }
                while (reader.ReadToNextSibling("table"));

                // Consumes the closing reference tag the reader stops on once no further table
                // sibling is found.
                reader.ReadEndElement();
            }
            // The cached GetAll lists were built from data that existed before this parse, so they
            // are dropped; the reflection caches are kept.
            refsAsLists.Clear();
        }
        
        private void ReadTableInRow(XmlReader reader, Assembly assembly)
        {
            // The reader must already sit on a table element; anything else reads nothing.
            if (reader.Name != "table")
            {
                return;
            }

            string tableId = reader.GetAttribute("id");

            if (!reader.ReadToDescendant("records"))
                return;

            do
            {
                ReadRecords(reader, assembly, tableId);
            }
            while (reader.ReadToNextSibling("records"));
        }

        /// <summary>
        /// Coroutine form of ReadTableInRow that yields one frame before each records block, so a
        /// large table is spread over several frames with one class block per frame.
        /// </summary>
        private IEnumerator ReadTable(XmlReader reader, Assembly assembly)
        {
            if (reader.Name != "table")
            {
                yield break;
            }

            string tableId = reader.GetAttribute("id");

            if (!reader.ReadToDescendant("records"))
                yield break;

            do
            {
                yield return null;

                ReadRecords(reader, assembly, tableId);
            }
            while (reader.ReadToNextSibling("records"));
        }
        
        /// <summary>
        /// Parses the tables using a coroutine which can be run while the rest of the game shows a loading indicator. Meant to be used in external
        /// classes that are aware of the "raw XML reference" and may have to merge it with other sources...
        /// </summary>
        /// <returns></returns>
        /// <param name="xmlReference">Xml reference.</param>
        public virtual IOperation ParseTables(Stream xmlReference)
        {
            // The outer routine runs on Env.coroutineStarter, while each table inside it runs on
            // this object's coroutineStarter.
            return UnityOperations.FromRoutine(ParseTablesRoutine(xmlReference), Env.coroutineStarter);
        }
        
        /// <summary>
        /// Parses the tables using a coroutine which can be run while the rest of the game shows a loading indicator. Meant to be used in external
        /// classes that are aware of the "raw XML reference" and may have to merge it with other sources...
        /// </summary>
        /// <returns></returns>
        /// <param name="xmlReference">Xml reference.</param>
        public virtual IEnumerator ParseTablesRoutine(Stream xmlReference)
        {

            // Note: For efficiency, there should only be one Assembly.GetExecutingAssembly() call.
            // Move it so that it is only called once. In the past, it was being created with each call
            // to ReadTable, which was an expensive operation!!
            Assembly assembly = Assembly.GetExecutingAssembly();

            XmlReaderSettings _xmlSettings = new XmlReaderSettings();
            _xmlSettings.IgnoreComments = true;
            _xmlSettings.IgnoreWhitespace = true;
            _xmlSettings.IgnoreProcessingInstructions = true;
            _xmlSettings.ValidationType = ValidationType.None;
            _xmlSettings.ValidationFlags = System.Xml.Schema.XmlSchemaValidationFlags.None;

            // The stream is not rewound here, so it must already be positioned at the start of the
            // XML.
            XmlReader reader = XmlReader.Create(xmlReference, _xmlSettings);
            
            // The first frame only creates the reader; reading begins on the next frame.
            yield return null;

            bool loaded = (reader != null && reader.Read());

            if (loaded
                && reader.ReadToNextSibling("reference")
                && reader.ReadToDescendant("table"))
            {
                do
                {
                    // Each table runs as its own operation that this loop polls every frame, and
                    // the next table starts only once isFinished is true, so two routines never
                    // advance the shared reader at the same time.
                    var op = UnityOperations.FromRoutine(ReadTable(reader, assembly), coroutineStarter);
                    while(!op.isFinished)
                    {
                        yield return null;
                    }
                }
                while (reader.ReadToNextSibling("table"));

                reader.ReadEndElement();
            }
            // Besides the GetAll lists, both reflection caches are emptied, so the next parse
            // reflects afresh.
            refsAsLists.Clear();
            _refClassFieldCache.Clear();
            _refClassPropertyCache.Clear();
        }
        
        public IOperation postLoadProcess()
        {
            // Call after the tables are parsed, since each entity's CacheReference is handed this
            // Reference.
            return UnityOperations.FromRoutine(postLoadProcessCoroutine(), coroutineStarter);
        }
        
        /// <summary>
        /// Two passes over every entity filed under Model.EntityRef: the first clears all caches,
        /// the second caches again, so no entity caches while another still holds its old cache.
        /// The indexer needs at least one loaded entity, or it throws KeyNotFoundException. Only
        /// the second pass yields, once per 1000 entities: with 2500 entities it yields after the
        /// 1000th and 2000th.
        /// </summary>
        protected IEnumerator postLoadProcessCoroutine()
        {
            int count = 0;
            foreach (Model.EntityRef entity in refs[typeof(Model.EntityRef)].Values)
            {
                entity.ClearCache();
            }

            foreach (Model.EntityRef entity in refs[typeof(Model.EntityRef)].Values)
            {
                entity.CacheReference(this);
                count++;
                if (count % 1000 == 0)
                {
                    yield return null;
                }
            }
        }
        
        /// <summary>
        /// Same two passes within one frame, read through GetAll, which yields an empty list rather
        /// than an exception when nothing is loaded and leaves the EntityRef list cached.
        /// </summary>
        public void PostLoadProcessInRow()
        {
            foreach (Model.EntityRef entity in GetAll<Model.EntityRef>())
            {
                entity.ClearCache();
            }

            foreach (Model.EntityRef entity in GetAll<Model.EntityRef>())
            {
                entity.CacheReference(this);
            }
        }

        /// <summary>
        ///     Tells overridable entities to recache variable values. This is useful when variables change mid-session
        /// </summary>
        public IOperation RefreshEntities()
        {
            return UnityOperations.FromRoutine(RefreshEntitiesCoroutine(), coroutineStarter);
        }
        
        /// <summary>
        /// count rises only for entities implementing IOverridableRef, so a yield follows every
        /// 1000 refreshed entities however many others were skipped. Like postLoadProcessCoroutine
        /// it indexes refs directly and needs loaded entities.
        /// </summary>
        protected IEnumerator RefreshEntitiesCoroutine()
        {
            int count = 0;
            foreach (Model.EntityRef entity in refs[typeof (Model.EntityRef)].Values)
            {
                var overridable = entity as Model.IOverridableRef;
                if (overridable == null)
                {
                    continue;
                }
                overridable.Refresh();
                count++;
                if (count % 1000 == 0)
                {
                    yield return null;
                }
            }
        }
        
        /// <summary>
        /// Synchronous form of RefreshEntitiesCoroutine; the direct refs indexer throws
        /// KeyNotFoundException when nothing is loaded.
        /// </summary>
        public void RefreshEntitiesInRow()
        {
            foreach (Model.EntityRef entity in refs[typeof(Model.EntityRef)].Values)
            {
                var overridable = entity as Model.IOverridableRef;
                if (overridable != null)
                {
                    overridable.Refresh();
                }
            }
        }

        
        /// <summary>
        /// Prefixed to every refClass attribute to form the full type name looked up in the
        /// executing assembly.
        /// </summary>
        private const string CLASS_PREFIX = "Zenmetor.ContractKiller3.Model.";
        /// <summary>
        /// Per-type maps from member name to reflection info, holding only successful lookups; see
        /// GetCachedFieldInfo.
        /// </summary>
        private Dictionary<Type, Dictionary<string, PropertyInfo>> _refClassPropertyCache;
        private Dictionary<Type, Dictionary<string, FieldInfo>> _refClassFieldCache;
        private Dictionary<string, string> _attributesCache;
        [NonSerialized]
        protected CoroutineStarter coroutineStarter;
        /// <summary>
        /// Type, then id, then entity. One entity appears under its concrete class and under each
        /// ancestor except System.Object.
        /// </summary>
        private Dictionary<Type, Dictionary<string, Model.EntityRef>> refs;
        /// <summary>
        /// Per-type List&lt;T&gt; built by GetAll, stored as object because the element type
        /// differs per key.
        /// </summary>
        private Dictionary<Type, object> refsAsLists;

        /// <summary>
        /// Adds the entity defined by refClass and refEntity, but specifically just to the refClass dictionary.
        /// This will recursively add generate entries in the dictionary for all the base classes of the refClass. This should
        /// fix the issue of only being able to get entities with a reference type the same as the entity's concrete class.
        /// </summary>
        /// <param name="refClass">The Type through which we'll access the reference (which might be a base class).</param>
        /// <param name="refEntity">The reference.</param>
        /// <param name="refId">The id string of the reference.</param>
        protected void AddRef(Type refClass, Model.EntityRef refEntity, string refId)
        {
            if (refClass != null)
            {
                Dictionary<string, Model.EntityRef> dict = null;
                if (!refs.TryGetValue(refClass, out dict))
                {
                    dict = new Dictionary<string, Model.EntityRef>();
                    refs[refClass] = dict;
                }
                try
                {
                    // Dictionary.Add throws on an existing key, which becomes an
                    // InvalidOperationException. Entities of two classes that share a base and use
                    // the same id clash at the base level, after the entity was already added to
                    // the narrower dictionaries.
                    dict.Add(refId, refEntity);
                }
                catch (Exception)
                {
                    throw new InvalidOperationException(string.Format("Not unique reference id {0}", refId));
                }

                // Recursion stops when the base type is System.Object, whose BaseType is null.
                // Example: for Sub : Base : object the entity is filed under Sub and Base.
                if (refClass.BaseType.BaseType != null)
                {
                    AddRef(refClass.BaseType, refEntity, refId);
                }

            }
        }
        
        /// <summary>
        /// Any exception from AttributeValueReader.Read is logged with the value, target type and
        /// record id, and null is returned; callers cannot tell that apart from a reader result of
        /// null.
        /// </summary>
        private object DeserializeAttribute(string strAttributeValue, Type dstAttributeType, string refId)
        {
            object attributeValue = null;
            try
            {
                attributeValue = AttributeValueReader.Read(dstAttributeType, strAttributeValue);
            }
            catch(Exception e)
            {
                Debug.LogError(string.Format("FAILED PARSING ATTRIBUTE {0} of type {1} at {2}: {3}",
                                                strAttributeValue, 
                                                dstAttributeType, 
                                                refId, 
                                                e.ToString()));
            }
            return attributeValue;
        }

        /// <summary>
        /// Returns the single CommonValue for an id, creating and storing it on first request with
        /// defaultValue; later calls ignore defaultValue. If the id was first requested with a
        /// different T, the as-cast yields null.
        /// </summary>
        public Model.CommonValue<T> GetCommonValue<T>(string id, T defaultValue)
        {
            Model.ICommonValue value = null;
            if (!_commonValues.TryGetValue(id, out value))
            {
                Model.CommonValue<T> newCV = new Model.CommonValue<T>(id, this, defaultValue);
                _commonValues.Add(id, newCV);
                
                return newCV;
            }
            else
            {
                return value as Model.CommonValue<T>;
            }
        }

        public Model.CommonValue<T> GetCommonValue<T>(string id)
        {
            // default(T) is the fallback, for example 0 for int, false for bool and null for
            // reference types.
            return GetCommonValue(id, default(T));
        }

        /// <summary>
        /// Maps id to common value, with differing T per entry, shared by all callers until Reset
        /// invalidates and drops them.
        /// </summary>
        private Dictionary<string, Model.ICommonValue> _commonValues;
        #endregion
        
        #region overriding
        /// <summary>
        /// Maps a record id to the names of attributes seen in any override record for it, across
        /// every parsed override file; neither Reset nor ParsePatchingSchedule clears it.
        /// GetPatchForProperty uses it to reject ids and names that no patch touches before
        /// scanning patches.
        /// </summary>
        private Dictionary<string, HashSet<string>> overriddenProperties;


        /// <summary>
        /// Start and end are kept as raw strings, null when absent; period is parsed to
        /// Timing.Period through EnumParseCache and every stays a string, both left at their Timing
        /// defaults when the attribute is missing or empty.
        /// </summary>
        private Timing ReadOverrideTiming(XmlReader reader)
        {
            Timing timing = new Timing();
            
            timing.strStart = reader.GetAttribute("start");
            timing.strEnd = reader.GetAttribute("end");
            string strPeriod = reader.GetAttribute("period");
            if (!string.IsNullOrEmpty(strPeriod))
            {
                timing.period = (Timing.Period) Model.EnumParseCache.Parse(typeof(Timing.Period), strPeriod);
            }
            string strEvery = reader.GetAttribute("every");
            if (!string.IsNullOrEmpty(strEvery))
            {
                timing.every = strEvery;
            }
            
            return timing;
        }
        
        /// <summary>
        /// The reader starts on the first record; each record's parsed attribute map is stored
        /// under its id, and then id is removed from the map so only overridden members remain. A
        /// repeated id within one override entry makes entities.Add throw.
        /// </summary>
        private void ReadOverrideRecords(
            XmlReader reader, 
            Assembly assembly, 
            string refClassName, 
            Dictionary<string, Dictionary<string, object>> entities)
        {
            
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            
            do
            {
                attributes.Clear();
                
                ReadAttributes(reader, attributes);
                
                Dictionary<string, object> parsedAttributes = ParseOverrideAttributes(attributes, assembly, refClassName);
                
                entities.Add(parsedAttributes["id"] as string, parsedAttributes);
                parsedAttributes.Remove("id");
            }
            while (reader.ReadToNextSibling("record"));
        }
        
        /// <summary>
        /// Resolves the class as ReadRecords does and maps each attribute to its typed value.
        /// Unlike ReadRecords, empty values are not skipped and a value that fails to parse is
        /// stored as null; only an unknown member name throws. Every name, id included, is recorded
        /// in overriddenProperties.
        /// </summary>
        private Dictionary<string, object> ParseOverrideAttributes(
            Dictionary<string, string> attributes, 
            Assembly assembly,
            string refClassName)
        {

            Dictionary<string, object> overrideAttributes = new Dictionary<string, object>();
            
            string refId = attributes["id"];

            refClassName = CLASS_PREFIX + refClassName;
            Type type = assembly.GetType(refClassName);
            if (type == null)
            {
                throw new Exception(string.Format("Entity class {0} not found in assembly.", refClassName));
            }
            
            HashSet<string> propertiesForThisID = null;
            if (!overriddenProperties.TryGetValue(refId, out propertiesForThisID))
            {
                propertiesForThisID = new HashSet<string>();
                overriddenProperties.Add(refId, propertiesForThisID);
            }
            
            foreach(KeyValuePair<string, string> element in attributes)
            {
                object attributeValue = null;

                FieldInfo field = GetCachedFieldInfo(type, element.Key);
                if (field != null)
                {
                    attributeValue = DeserializeAttribute(element.Value, field.FieldType, refId);
                }
                else
                {
                    PropertyInfo pi = GetCachedPropertyInfo(type, element.Key);
                    if (pi != null)
                    {
                        attributeValue = DeserializeAttribute(element.Value, pi.PropertyType, refId);
                    }
                    else
                    {
                        throw new Exception(string.Format("Could not deserialize attribute {0} of entity type {1}", element.Key, refClassName));
                    }
                }
                
                propertiesForThisID.Add(element.Key);
                overrideAttributes.Add(element.Key, attributeValue);
            }
            
            return overrideAttributes;
        }
        
        /// <summary>
        /// Builds one patch from an override element: its timings children give the timings, then
        /// every following records sibling adds records to one shared content map keyed by id.
        /// Patches are appended in document order.
        /// </summary>
        private void ReadOverrideTableInRow(XmlReader reader, Assembly assembly)
        {
            PatchingSchedule<ReferencePatch>.Patch<ReferencePatch> patch = new PatchingSchedule<ReferencePatch>.Patch<ReferencePatch>
            {
                timings = new List<Timing>(), 
                patchContent = new ReferencePatch()
            };

            if (reader.ReadToDescendant("timings") && reader.ReadToDescendant("timing"))
            {
                do
                {
                    patch.timings.Add(ReadOverrideTiming(reader));
                }
                while (reader.ReadToNextSibling("timing"));
            }

            // entities is the patch's own content dictionary, so records are written straight into
            // the patch.
            Dictionary<string, Dictionary<string, object>> entities = patch.patchContent.content;
            
            if (reader.ReadToNextSibling("records"))
            {
                do
                {
                    string refClassName = reader.GetAttribute("refClass");

                    if (reader.ReadToDescendant("record"))
                    {
                        ReadOverrideRecords(reader, assembly, refClassName, entities);
                    }
                }
                while (reader.ReadToNextSibling("records"));
            }
            
            patchingSchedule.patches.Add(patch);
        }
        
        /// <summary>
        /// Replaces the schedule with an empty one, then appends one patch per override element
        /// under reference_override. As in ParseTablesInRow, the root must follow another top-level
        /// node, and this stream is not rewound.
        /// </summary>
        public void ParsePatchingSchedule(Stream xmlReferenceOverride)
        {
            // Note: For efficiency, there should only be one Assembly.GetExecutingAssembly() call.
            // Move it so that it is only called once. In the past, it was being created with each call
            // to ReadTable, which was an expensive operation!!
            Assembly assembly = Assembly.GetExecutingAssembly();

            patchingSchedule = new PatchingSchedule<ReferencePatch>();
            patchingSchedule.patches = new List<PatchingSchedule<ReferencePatch>.Patch<ReferencePatch>>();
            
            XmlReaderSettings _xmlSettings = new XmlReaderSettings();
            _xmlSettings.IgnoreComments = true;
            _xmlSettings.IgnoreWhitespace = true;
            _xmlSettings.IgnoreProcessingInstructions = true;
            _xmlSettings.ValidationType = ValidationType.None;
            _xmlSettings.ValidationFlags = System.Xml.Schema.XmlSchemaValidationFlags.None;

            XmlReader reader = XmlReader.Create(xmlReferenceOverride, _xmlSettings);
            
            
            if(reader != null
                && reader.Read()
                && reader.ReadToNextSibling("reference_override")
                && reader.ReadToDescendant("override"))
            {
                do
                {
                    ReadOverrideTableInRow(reader, assembly);                    
                }
                while (reader.ReadToNextSibling("override"));

            }
        }
        
        /// <summary>
        /// Typed overloads that forward to GetOverrideOrDefault&lt;T&gt;.
        /// </summary>
        public string GetOverrideOrDefault(string id, string propertyName, string defaultValue)
        {
            return GetOverrideOrDefault<string>(id, propertyName, defaultValue);
        }

        public int GetOverrideOrDefault(string id, string propertyName, int defaultValue)
        {
            return GetOverrideOrDefault<int>(id, propertyName, defaultValue);
        }
        
        public float GetOverrideOrDefault(string id, string propertyName, float defaultValue)
        {
            return GetOverrideOrDefault<float>(id, propertyName, defaultValue);
        }
        
        public bool GetOverrideOrDefault(string id, string propertyName, bool defaultValue)
        {
            return GetOverrideOrDefault<bool>(id, propertyName, defaultValue);
        }
        
        public DateTime GetOverrideOrDefault(string id, string propertyName, DateTime defaultValue)
        {
            return GetOverrideOrDefault<DateTime>(id, propertyName, defaultValue);
        }
        
        public List<string> GetOverrideOrDefault(string id, string propertyName, List<string> defaultValue)
        {
            return GetOverrideOrDefault<List<string>>(id, propertyName, defaultValue);
        }

        #region Override lookup
        /// <summary>
        /// Returns the value from the patch GetPatchForProperty picks, or defaultValue when none
        /// applies. The stored object is unboxed or cast to T, so T must match the member's
        /// declared type: an int member read as int returns its value, for example 5, while reading
        /// it as long throws InvalidCastException.
        /// </summary>
        public T GetOverrideOrDefault<T>(string id, string propertyName, T defaultValue)
        {
            
            PatchingSchedule<ReferencePatch>.OngoingPatch ongoingPatch = GetPatchForProperty(id, propertyName);
            
            if (ongoingPatch == null)
            {
                return defaultValue;
            }

            return (T)ongoingPatch.patchContent.content[id][propertyName];
        }

        /// <summary>
        /// No schedule, no server time, or an id and property never overridden all return null
        /// before any timing is evaluated. Otherwise the patches ongoing at Env.serverTime.UtcNow
        /// are scanned from last to first, so when two ongoing patches override the same id and
        /// property, the one later in that list wins.
        /// </summary>
        public PatchingSchedule<ReferencePatch>.OngoingPatch GetPatchForProperty(string id, string propertyName)
        {
            
            if (patchingSchedule == null)
            {
                return null;
            }
            
            if (Env.serverTime == null)
            {
                return null;
            }
            
            if (!overriddenProperties.ContainsKey(id) || !overriddenProperties[id].Contains(propertyName))
            {
                return null;
            }
            
            List<PatchingSchedule<ReferencePatch>.OngoingPatch> ongoingPatches = patchingSchedule.GetOngoingPatches(Env.serverTime.UtcNow);
            
            if (ongoingPatches == null || ongoingPatches.Count == 0)
            {
                return null;
            }
            
            for (int i = ongoingPatches.Count - 1; i >= 0; i--)
            {
                Dictionary<string, object> idToOverridenProperties = null;
                
                if (ongoingPatches[i].patchContent.content.TryGetValue(id, out idToOverridenProperties))
                {
                    if (idToOverridenProperties.ContainsKey(propertyName))
                    {
                        return ongoingPatches[i];
                    }
                }
            }
            
            return null;
        }
        #endregion
        #endregion
    }
}
