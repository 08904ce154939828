/*
 * Builds entity objects from the binary config format. The stream holds the header marker, then an
 * Int32 count of class blocks. Each block holds a class name, an Int32 count of attribute names
 * followed by the names, and then an Int32 record count with one value per attribute in each
 * record, in the same order as the names. For each record, one instance of the named class is
 * created by reflection, its attributes are filled through setters resolved per attribute, and the
 * instance is handed to IContext. Read spreads this work over coroutine frames, while ReadInRow
 * does it all in one call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Zenmetor.AOps;
using Zenmetor.AOps.Coroutines;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

public static class BinaryConfigReader
{
	/// <summary>
	/// When true, each created entity gets refClass set to the short Name of its type, for example
	/// a type Model.Foo gives "Foo".
	/// </summary>
	public static bool preserveRefClassInfo = false;

	/// <summary>
	/// Runs the coroutine version on coroutineStarter and returns its operation at once. The Do
	/// callback closes the BinaryReader, which also closes binaryStream, so the caller must not
	/// reuse the stream afterwards.
	/// </summary>
	public static IOperation Read(Stream binaryStream, IContext context, CoroutineStarter coroutineStarter)
	{
		IOperation taskResult = null;
		
		BinaryReader reader = new BinaryReader(binaryStream);

		taskResult = UnityOperations.FromRoutine (Read (reader, context), coroutineStarter);
		taskResult.Do (_ => reader.Close());

		return taskResult;
	}

	/// <summary>
	/// Runs synchronously. The using block disposes the reader and, with it, binaryStream. The
	/// header bytes are skipped but not compared with the marker.
	/// </summary>
	public static void ReadInRow(Stream binaryStream, IContext context)
	{
		using (BinaryReader reader = new BinaryReader (binaryStream)) {
			BinaryConfigHeader.Read (binaryStream);

			ReadInRow (reader, context);
		}
	}

	private static IEnumerator Read(BinaryReader reader, IContext context)
	{
		// The marker is consumed so the class count can be read next; its bytes are not checked
		// here.
		BinaryConfigHeader.Read (reader.BaseStream);
		
		// Yields once before any parsing, and once after each class block below, so a large file
		// is spread over several frames.
		yield return null;

		int recordsNodesCount = reader.ReadInt32();
		for (int i = 0; i < recordsNodesCount; i++)
		{
			ReadRefClass (reader, context);
			yield return null;
		}
	}

	private static void ReadInRow(BinaryReader reader, IContext context)
	{
		int recordsNodesCount = reader.ReadInt32();
		for (int i = 0; i < recordsNodesCount; i++)
		{
			ReadRefClass (reader, context);
		}
	}

	/// <summary>
	/// The three reads below must run in this order, because the stream is strictly sequential. The
	/// attribute list read in the middle drives how every record of this class is decoded.
	/// </summary>
	private static void ReadRefClass(BinaryReader reader, IContext context)
	{
		// next class - name of class
		string refClassName = reader.ReadString();

		// get class type
		Type refClassType = ProjectAssembly.GetRefClassByName (refClassName);

		// next class - names of attributes. collecting attribute types info.
		IEnumerable<AttributeType> attributeTypes = ReadAttributeTypes (reader, refClassType);

		// next class - attributes data. Read all these data.
		ReadRecords (reader, attributeTypes, refClassType, context);
	}

	private static void ReadRecords(BinaryReader reader, IEnumerable<AttributeType> attributeTypes, Type refClassType, IContext context)
	{
		int recordNodesCount = reader.ReadInt32();
		for (int i = 0; i < recordNodesCount; i++)
		{
			ReadRecord(reader, attributeTypes, refClassType, context);
		}
	}

	/// <summary>
	/// refClassType needs a public parameterless constructor and must derive from EntityRef;
	/// otherwise CreateInstance or the cast throws. Values are consumed in exactly the order of
	/// attributeTypes, and the same list is reused for every record of the class.
	/// </summary>
	private static void ReadRecord(BinaryReader reader, IEnumerable<AttributeType> attributeTypes, Type refClassType, IContext context)
	{
		EntityRef entityRef = (EntityRef) Activator.CreateInstance (refClassType);

		if (preserveRefClassInfo)
		{
			entityRef.refClass = refClassType.Name;
		}

		foreach(AttributeType attributeType in attributeTypes)
		{
			attributeType.SetAttributeValue(entityRef, reader);
		}
		
		// With a null context the entity is still built and its bytes consumed, but nothing keeps
		// it.
		if (context != null) 
		{
			context.OnNewEntityRef(entityRef);
		}
	}

	/// <summary>
	/// Setters and read functions are resolved once per class here, not once per record. An unknown
	/// attribute type therefore fails before any record of that class is read.
	/// </summary>
	private static IEnumerable<AttributeType> ReadAttributeTypes(BinaryReader reader, Type refClassType)
	{
		List<AttributeType> attributeTypes = new List<AttributeType>();
		int attributesCount = reader.ReadInt32();
		for (int i = 0; i < attributesCount; i++)
		{
			string attributeName = reader.ReadString();
			AttributeType attributeType = new AttributeType(attributeName);
			attributeType.CalcReadFunc(refClassType);
			attributeTypes.Add(attributeType);
		}

		return attributeTypes;
	}

	/// <summary>
	/// Per-attribute decoding state for one class: the attribute name, the setter found for it, and
	/// the read function chosen from the setter's type.
	/// </summary>
	private class AttributeType 
	{
		private readonly string _attributeName;

		private Func<BinaryReader, object> _readFunc;
		
		private FieldInfo _fieldInfo;
		private PropertyInfo _propertyInfo;
		private Type _refClassType;
        private EntityValuesSetter.ValueSetter _valueSetter; 

		public AttributeType(string attributeName)
		{
			_attributeName = attributeName;
		}

		/// <summary>
		/// Must run before SetAttributeValue. The setter is fetched first because the read function
		/// is chosen from _valueSetter.type.
		/// </summary>
		public void CalcReadFunc(Type refClassType)
		{
			_refClassType = refClassType;
	        _valueSetter = EntityValuesSetter.GetValueSetter(_refClassType, _attributeName);

			SetReadFuncForFieldOrProperty (_attributeName, refClassType);
		}
		
		/// <summary>
		/// On any read or set failure the entity type and attribute name are logged with the stack
		/// trace, then the exception is rethrown, which stops the whole load.
		/// </summary>
		public void SetAttributeValue(EntityRef entityRef, BinaryReader reader)
		{
			try
			{
                object obj = _readFunc(reader);
                _valueSetter.setter(entityRef, obj);
			}
			catch (Exception ex)
			{
                Debug.LogError(string.Format("Cannot parse {0}.{1} with id = {2}: {3}", entityRef.GetType(), _attributeName, string.Empty, ex.StackTrace));
				throw;
			}
		}
			
		void SetReadFuncForFieldOrProperty(string attributeName, Type refClassType)
		{
			_readFunc = GetReadFuncForType(_valueSetter.type);
		}
		
		/// <summary>
		/// Chooses a reader by Type.Name. Double, Single, Int32, Int64 and Boolean are read as
		/// native binary values. String, DateTime, List and enum values are read as one
		/// length-prefixed string. Example: for List&lt;int&gt; the name is "List`1" with argument
		/// Int32; if ParseActions has a parser under "Int32", the string is split on commas and
		/// each piece is parsed.
		/// </summary>
		private static Func<BinaryReader, object> GetReadFuncForType(Type attributeType)
		{
			switch (attributeType.Name)
			{
			case "Double":
				return ReadDouble;
			case "Single":
				return ReadSingle;
			case "Int32":
				return ReadInt32;
			case "Int64":
				return ReadInt64;
			case "List`1":
				Type[] genericArguments = attributeType.GetGenericArguments();
				if (genericArguments != null && genericArguments.Length > 0)
				{
					Type listArgType = genericArguments[0];
					if (listArgType.IsEnum)
					{
						return (br) => ReadEnumList(br, listArgType);
					}
					else
					{
						Func<string, object> parser;

						// Find some kind of parser for the type and apply it to at string
						if (AttributeValueReader.ParseActions.TryGetValue(listArgType.Name, out parser) && parser != null)
						{
							return (br) => ReadTypedList(br, genericArguments[0], parser);
					    }
					    else
					    {
						    // With no parser for the element type, the value is a List<string>,
						    // whatever element type the attribute declares.
						    return (br) => ReadList(br);
					    }
					}
				}
				else
				{
					return new Func<BinaryReader, object>(ReadList);
				}
            case "String":
				return new Func<BinaryReader, object>(ReadString);
			case "Boolean":
				return new Func<BinaryReader, object>(ReadBoolean);
			case "DateTime":
				return new Func<BinaryReader, object>(ReadDateTime);
			default:
				// An empty string gives the first element returned by Enum.GetValues; any other
				// text is parsed by name through EnumParseCache.
				if (attributeType.IsEnum)
	            {
					return new Func<BinaryReader, object>(reader => 
                      {
						object obj = null;
                        try 
                        {
	    					string value = reader.ReadString();
                       		obj = !string.IsNullOrEmpty(value) ? EnumParseCache.Parse(attributeType, value) : Enum.GetValues(attributeType).GetValue(0);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        return obj;
                    });
	            }

                // Any other type name fails while the attribute list is resolved.
                throw new Exception(String.Format("Unknown type {0}", attributeType));
			}
		}

		private static object ReadDouble(BinaryReader reader) { return reader.ReadDouble();	}
		
		private static object ReadSingle(BinaryReader reader) { return reader.ReadSingle();	}
		
		private static object ReadInt32(BinaryReader reader) { return reader.ReadInt32();	}
		
		private static object ReadInt64(BinaryReader reader) { return reader.ReadInt64();	}

		private static object ReadBoolean(BinaryReader reader) { return reader.ReadBoolean();	}

		/// <summary>
		/// Split keeps empty pieces, so "a,,b" becomes three entries: "a", "", "b".
		/// </summary>
		private static char[] _binaryListSplitter = new char[] {','};
		
		/// <summary>
		/// An empty or null string returns the single static emptyList, so every entity given an
		/// empty list shares that one instance.
		/// </summary>
		private static object ReadList(BinaryReader reader) 
		{ 
			string value = reader.ReadString();

			if (!string.IsNullOrEmpty(value))
			{
				var list = new List<string>(value.Split(_binaryListSplitter)); 
				return list;
			}
			else
			{
				return emptyList;
			}
		}

		/// <summary>
		/// Reuses ReadList for the comma split; an empty value yields an empty typed list, because
		/// emptyList has no items.
		/// </summary>
		private static object ReadEnumList(BinaryReader reader, Type enumType) 
		{
            var result = AttributeValueReader.CreateList(enumType);

			var strValues = ReadList (reader) as List<string>;

			foreach (var strValue in strValues) 
			{
				result.Add(EnumParseCache.Parse(enumType, strValue));			
			}

			return result; 
		}
		
		private static object ReadTypedList(BinaryReader reader, Type listSubType, Func<string, object> parser)
		{
			var result = AttributeValueReader.CreateList(listSubType);
			
			var strValues = ReadList (reader) as List<string>;
			
			foreach (var strValue in strValues) 
			{
				result.Add(parser(strValue));			
			}
			
			return result; 
		}

        static DateTime emptyDateTime = new DateTime();
        static List<string> emptyList = new List<string>();
		/// <summary>
		/// An empty stored string comes back as null, not "".
		/// </summary>
		private static object ReadString(BinaryReader reader) 
		{ 
			string value = reader.ReadString();

			return string.IsNullOrEmpty(value) ? null : value;
		}

		/// <summary>
		/// An empty value gives default(DateTime); otherwise DateTime.Parse uses the current
		/// culture's format rules.
		/// </summary>
		private static object ReadDateTime(BinaryReader reader) 
		{
			string strValue = reader.ReadString();
			if (string.IsNullOrEmpty (strValue))
			{
				return emptyDateTime;
			}
			else
			{
				return DateTime.Parse(strValue);
			}
		}

		static object[] _oneArgArr = new object[1];
	}

	/// <summary>
	/// Receives each entity once all its attributes are set.
	/// </summary>
	public interface IContext
	{
		void OnNewEntityRef(EntityRef entityRef);
	}
}
