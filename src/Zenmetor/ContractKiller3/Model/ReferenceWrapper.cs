/*
 * Wraps a Reference and forwards every IReference member to it unchanged. It adds only
 * ReleaseReference, which detaches the wrapped reference from its entities and drops it. After
 * that call the wrapped field is null, so any later forwarded call, including a second
 * ReleaseReference, throws NullReferenceException.
 */
using System.Collections.Generic;
using System.IO;

namespace Zenmetor.ContractKiller3.Model
{
    public class ReferenceWrapper : IClientRuntimeReference, IReference
    {
        /// <summary>
        /// The only state: set by the constructor and cleared by ReleaseReference.
        /// </summary>
        private Reference _reference;

        public ReferenceWrapper(Reference reference)
        {
            _reference = reference;
        }

        /// <summary>
        /// Entities are collected through GetAll&lt;EntityRef&gt; and unlinked before Reset is
        /// called on the reference they came from.
        /// </summary>
        public void ReleaseReference()
        {
            // Reference cleanup.
            // 1. Make sure all EntityRef generated from reference are not referencing that reference
            // 2. Reset the Reference object, so it can be freed in case no one is referencing it
            // 3. Never reference that reference again.

            foreach (EntityRef entity in _reference.GetAll<EntityRef>())
            {
                entity.reference = null;
            }

            _reference.Reset();
            _reference = null;
        }

        /// <summary>
        /// From here on, each member passes its arguments straight to the wrapped Reference and
        /// returns its result. None of them checks whether ReleaseReference has already run.
        /// </summary>
        public PatchingSchedule<ReferencePatch> patchingSchedule { get { return _reference.patchingSchedule; } }
        public Zenmetor.AOps.IOperation postLoadProcess() { return _reference.postLoadProcess(); }
        public void PostLoadProcessInRow() { _reference.PostLoadProcessInRow(); }
        public Zenmetor.AOps.IOperation RefreshEntities() { return _reference.RefreshEntities(); }
        public void RefreshEntitiesInRow() { _reference.RefreshEntitiesInRow(); }
        public void ParsePatchingSchedule(Stream xmlReferenceOverride) { _reference.ParsePatchingSchedule(xmlReferenceOverride); }
        public PatchingSchedule<ReferencePatch>.OngoingPatch GetPatchForProperty(string id, string propertyName) { return _reference.GetPatchForProperty(id, propertyName); }
        public void Reset() { _reference.Reset(); }
        public void ResetReflectionCache() { _reference.ResetReflectionCache(); }
        public List<T> GetAll<T>() where T : EntityRef { return _reference.GetAll<T>(); }
        public T Get<T>(string id) where T : EntityRef { return _reference.Get<T>(id); }
        public T Find<T>(string id) where T : EntityRef { return _reference.Find<T>(id); }
        public List<string> GetAllIds<T>() where T : EntityRef { return _reference.GetAllIds<T>(); }
        public Dictionary<string, EntityRef> GetRefDict<T>() where T : EntityRef { return _reference.GetRefDict<T>(); }
        /// <summary>
        /// The compiler picks among these overloads by the static type of defaultValue. Non-generic
        /// overloads win over the generic one when both fit, so the generic version handles every
        /// other type, such as long.
        /// </summary>
        public string GetOverrideOrDefault(string id, string propertyName, string defaultValue) { return _reference.GetOverrideOrDefault(id, propertyName, defaultValue); }
        public int GetOverrideOrDefault(string id, string propertyName, int defaultValue) { return _reference.GetOverrideOrDefault(id, propertyName, defaultValue); }
        public float GetOverrideOrDefault(string id, string propertyName, float defaultValue) { return _reference.GetOverrideOrDefault(id, propertyName, defaultValue); }
        public bool GetOverrideOrDefault(string id, string propertyName, bool defaultValue) { return _reference.GetOverrideOrDefault(id, propertyName, defaultValue); }
        public System.DateTime GetOverrideOrDefault(string id, string propertyName, System.DateTime defaultValue) { return _reference.GetOverrideOrDefault(id, propertyName, defaultValue); }
        public List<string> GetOverrideOrDefault(string id, string propertyName, List<string> defaultValue) { return _reference.GetOverrideOrDefault(id, propertyName, defaultValue); }
        public T GetOverrideOrDefault<T>(string id, string propertyName, T defaultValue) { return _reference.GetOverrideOrDefault(id, propertyName, defaultValue); }
        /// <summary>
        /// Both GetCommonValue forms forward as-is; the second passes defaultValue through
        /// unchanged.
        /// </summary>
        public CommonValue<T> GetCommonValue<T>(string id) { return _reference.GetCommonValue<T>(id); }
        public CommonValue<T> GetCommonValue<T>(string id, T defaultValue) { return _reference.GetCommonValue(id, defaultValue); }
    }
}
