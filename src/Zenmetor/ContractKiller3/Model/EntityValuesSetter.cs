/*
 * Looks up a setter for an entity type and attribute name in the two-level table
 * EntityValuesSetterData.setters. It throws InvalidOperationException when either the type or the
 * attribute is absent. Each ValueSetter pairs an (object, object) assignment delegate with a Type.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
		public static class EntityValuesSetter 
		{				
				public static ValueSetter GetValueSetter(Type type, string attr)
				{						
						Dictionary<string, ValueSetter> entrySetters = null;
	
						if (!EntityValuesSetterData.setters.TryGetValue(type, out entrySetters)) 
						{						
								throw new InvalidOperationException("Can't find setter for type " + type);
						}
		
						ValueSetter setter = null;
	
						if (!entrySetters.TryGetValue(attr, out setter)) 
						{						
								throw new InvalidOperationException("Can't find setter for type " + type + " attr " + attr);
						}
			
						return setter;
				}
				
				public class ValueSetter
				{
						public Action<object, object> setter;
						public Type type;
						
						public ValueSetter (Action<object, object> setter, Type type)
						{
								this.setter = setter;
								this.type = type;
						}
				}
		}
}
