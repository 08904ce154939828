/*
 * Converts attribute text into typed values. Read looks up a parser in ParseActions by the target
 * type's simple name, falls back to EnumParseCache for enums, and throws NotSupportedException
 * otherwise. A List`1 target is first split on commas into strings. Each item is then converted by
 * the enum parser or by the parser registered for the item type, and added through a reflected Add
 * method to a fresh list from CreateList. Three static dictionaries cache, per item type, the
 * ListWrapper<T> prototype, its closed generic type and its Add method.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Zenmetor.ContractKiller3.Model;

public static partial class AttributeValueReader
{
    /// <summary>
    /// Holds one empty ListWrapper&lt;T&gt; prototype per item type. CreateList only hands out
    /// clones, so nothing is ever added to these instances.
    /// </summary>
    private static Dictionary<Type, IListWrapper> _listCache = new Dictionary<Type, IListWrapper>();
    private static Dictionary<Type, Type> _genericListType = new Dictionary<Type, Type>();
    /// <summary>
    /// Add is inherited from List&lt;T&gt;, so this MethodInfo also works on the plain
    /// List&lt;T&gt; clones that CreateList returns.
    /// </summary>
    private static Dictionary<Type, MethodInfo> _typedListAddMethod = new Dictionary<Type, MethodInfo>();
    /// <summary>
    /// Only the comma separates items, and items are not trimmed, so "a, b" yields "a" and " b".
    /// </summary>
    private static char[] ListDelimeters = new char[] { ',' };
    /// <summary>
    /// One argument slot reused for every reflected Add call in Read, instead of a new array per
    /// item.
    /// </summary>
    private static object[] _oneArgArr = new object[1];

    /// <summary>
    /// Keys are Type.Name values, not full names; "List`1" is the simple name of every
    /// List&lt;T&gt;.
    /// </summary>
    public static Dictionary<string, Func<string, object>> ParseActions = new Dictionary<string, Func<string, object>>
    {
        { "Double", s => ParseDouble(s) },
        { "Single", s => ParseFloat(s) },
        { "Int32", s => ParseInt32(s) },
        { "Int64", s => ParseInt64(s) },
        { "Boolean", s => ParseBoolean(s) },
        { "String", s => ParseString(s) },
        { "DateTime", s => ParseDateTime(s) },
        { "List`1", s => ParseList(s) },
    };

    /// <summary>
    /// Returns a new empty List&lt;T&gt; for the given item type, copied from the cached prototype.
    /// </summary>
    public static IList CreateList(Type myType)
    {
        IListWrapper wrapper;
        if (!_listCache.TryGetValue(myType, out wrapper))
        {
            Type listType = GetGenericListType(myType);
            wrapper = (IListWrapper)Activator.CreateInstance(listType);
            _listCache.Add(myType, wrapper);
        }
        return wrapper.Clone() as IList;
    }

    public static Type GetGenericListType(Type listSubType)
    {
        Type listType;
        if (_genericListType.TryGetValue(listSubType, out listType))
        {
            return listType;
        }
        listType = typeof(ListWrapper<>).MakeGenericType(new Type[] { listSubType });
        _genericListType.Add(listSubType, listType);
        return listType;
    }

    public static MethodInfo GetAddMethodForList(Type listSubType)
    {
        MethodInfo addMethod;
        if (_typedListAddMethod.TryGetValue(listSubType, out addMethod))
        {
            return addMethod;
        }
        addMethod = GetGenericListType(listSubType).GetMethod("Add");
        _typedListAddMethod.Add(listSubType, addMethod);
        return addMethod;
    }

    /// <summary>
    /// Parser exceptions such as FormatException reach the caller unchanged, because the catch only
    /// rethrows.
    /// </summary>
    public static object Read(Type attrType, string attrValue)
    {
        object value = null;
        try
        {
            Func<string, object> parseAction;
            if (ParseActions.TryGetValue(attrType.Name, out parseAction))
            {
                if (attrType.Name == typeof(List<>).Name)
                {
                    // For "1,,3" this gives "1", "" and "3"; empty text gives an empty list.
                    var listSrc = parseAction(attrValue) as List<string>;
                    // child type check
                    // item data types can be: Double, Single, Int32, Int64, Boolean, String, DateTime, Enums
                    var types = attrType.GetGenericArguments();
                    var subType = types[0];

                    // item are enums?
                    if (subType.IsEnum)
                    {
                        // Enums parsing
                        var list = CreateList(subType);
                        var listAddMethod = GetAddMethodForList(subType);

                        foreach (string str in listSrc)
                        {
                            _oneArgArr[0] = EnumParseCache.Parse(subType, str);
                            listAddMethod.Invoke(list, _oneArgArr);
                        }
                        value = list;
                    }
                    // item is native type?
                    else if (ParseActions.TryGetValue(subType.Name, out parseAction)) 
                    {
                        var list = CreateList(subType);
                        var listAddMethod = GetAddMethodForList(subType);

                        foreach (string str in listSrc)
                        {
                            _oneArgArr[0] = parseAction(str);
                            listAddMethod.Invoke(list, _oneArgArr);
                        }
                        value = list;
                    }
                    // unknown data type, then default to List<string>.
                    else
                    {
                        // The result is a List<string> whatever the declared item type is.
                        value = listSrc;
                    }
                }
                else
                {
                    // non list data types
                    value = parseAction(attrValue); 
                }
            }
            // enums
            else if (attrType.IsEnum)
            {
                value = EnumParseCache.Parse(attrType, attrValue);
            }
            // something is wrong
            else
            {
                throw new NotSupportedException("Data type is not supported: " + attrType.Name);
            }
        }
        catch (Exception)
        {
            throw;
        }
        return value;
    }

    private static double ParseDouble(string s) 
    { 
        // Commas become dots before invariant parsing, so "1,5" and "1.5" both give 1.5. Inside
        // lists, commas have already split the items.
        return string.IsNullOrEmpty(s) ? 0 : double.Parse(s.Replace(",", "."), CultureInfo.InvariantCulture); 
    }

    private static float ParseFloat(string s) 
    {
        return string.IsNullOrEmpty(s) ? 0 : float.Parse(s.Replace(",", "."), CultureInfo.InvariantCulture); 
    }

    private static int ParseInt32(string s) 
    { 
        // No culture is passed here, unlike the floating-point parsers, so the current culture
        // applies.
        return string.IsNullOrEmpty(s) ? 0 : int.Parse(s); 
    }

    private static long ParseInt64(string s) 
    { 
        return string.IsNullOrEmpty(s) ? 0 : long.Parse(s); 
    }

    private static bool ParseBoolean(string s) 
    { 
        // bool.Parse accepts "true" or "false" in any letter case and throws on any other text.
        return string.IsNullOrEmpty(s) ? false : bool.Parse(s); 
    }

    private static string ParseString(string s) 
    { 
        return s; 
    }  

    private static DateTime ParseDateTime(string s) 
    { 
        // There is no empty check, so null or empty text throws instead of defaulting.
        return DateTime.Parse(s); 
    }


    private static List<string> ParseList(string s)
    {
        return string.IsNullOrEmpty(s) ? new List<string>() : new List<string>(s.Split(ListDelimeters));
    }

    public class ListWrapper<T>
            : System.Collections.Generic.List<T>, System.ICloneable, AttributeValueReader.IListWrapper
    {

        public ListWrapper()
        {
        }

        /// <summary>
        /// Returns a new List&lt;T&gt; copy of the contents, not another ListWrapper&lt;T&gt;.
        /// </summary>
        public object Clone()
        {
            return this.ToList<T>();
        }
    }

}
