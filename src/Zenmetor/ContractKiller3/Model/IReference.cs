/*
 * Looks up EntityRef reference entries by type or id, and reads per-id property overrides that
 * fall back to a given default. Get and Find both take an id, so which one a caller uses matters
 * when an id may be missing. Override overloads cover string, int, float, bool, DateTime and
 * string lists, with a generic version for any other type. GetCommonValue wraps a value by id,
 * optionally with a default.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model{
    public interface IReference{
        List<T> GetAll<T>() where T : EntityRef;
        T Get<T>(string id) where T : EntityRef;
        T Find<T>(string id) where T : EntityRef;
        List<string> GetAllIds<T>() where T : EntityRef;
        Dictionary<string, EntityRef> GetRefDict<T>() where T : EntityRef;

        void Reset();

        string GetOverrideOrDefault(string id, string propertyName, string defaultValue);
        int GetOverrideOrDefault(string id, string propertyName, int defaultValue);
        float GetOverrideOrDefault(string id, string propertyName, float defaultValue);
        bool GetOverrideOrDefault(string id, string propertyName, bool defaultValue);
        DateTime GetOverrideOrDefault(string id, string propertyName, DateTime defaultValue);
        List<string> GetOverrideOrDefault(string id, string propertyName, List<string> defaultValue);
        T GetOverrideOrDefault<T>(string id, string propertyName, T defaultValue);

        CommonValue<T> GetCommonValue<T>(string id);
        CommonValue<T> GetCommonValue<T>(string id, T defaultValue);
    }
}
