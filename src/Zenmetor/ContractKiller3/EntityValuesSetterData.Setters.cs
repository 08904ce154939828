using System;
using System.Collections.Generic;
using System.Reflection;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public static partial class EntityValuesSetterData
    {
        /// <summary>
        /// Fills setters with one entry per reference class of the model: every public field and
        /// every property with a setter, keyed by its name. Where a derived class hides a member, the
        /// most derived one is used, as the XML reader's GetField/GetProperty would find it.
        /// </summary>
        static EntityValuesSetterData()
        {
            setters = new Dictionary<Type, Dictionary<string, EntityValuesSetter.ValueSetter>>();
            foreach (Type type in typeof(EntityRef).Assembly.GetTypes())
            {
                if (typeof(EntityRef).IsAssignableFrom(type))
                {
                    setters.Add(type, CreateSetters(type));
                }
            }
        }

        private static Dictionary<string, EntityValuesSetter.ValueSetter> CreateSetters(Type type)
        {
            var result = new Dictionary<string, EntityValuesSetter.ValueSetter>();
            // Walks from the class itself towards EntityRef, so a name seen first is the most
            // derived member of that name.
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                const BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
                foreach (FieldInfo field in t.GetFields(declared))
                {
                    if (!result.ContainsKey(field.Name) && !field.IsInitOnly)
                    {
                        FieldInfo f = field;
                        result.Add(f.Name, new EntityValuesSetter.ValueSetter((entity, value) => f.SetValue(entity, value), f.FieldType));
                    }
                }
                foreach (PropertyInfo property in t.GetProperties(declared))
                {
                    MethodInfo setMethod = property.GetSetMethod(true);
                    if (!result.ContainsKey(property.Name) && setMethod != null && property.GetIndexParameters().Length == 0)
                    {
                        result.Add(property.Name, new EntityValuesSetter.ValueSetter((entity, value) => setMethod.Invoke(entity, new object[] { value }), property.PropertyType));
                    }
                }
            }
            return result;
        }
    }
}
