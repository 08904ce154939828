/*
 * Base class for the records. It holds the id, a class tag and the reference store set by
 * CacheReference. The GetOverrideOrDefault helpers pass this id and a property name to that store,
 * so subclasses can return a per-id override or fall back to the field value. Those helpers need
 * CacheReference to have run first. CompareTo orders records by id.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class EntityRef : IComparable
	{
		public string id;

		public string refClass;

		public IReference reference;

		public EntityRef() : base()
		{
		}
		
		/// <summary>
		/// GetType returns the runtime type, so subclasses report their own class name.
		/// </summary>
		public string typeName
		{
			get
			{
				return base.GetType().Name;
			}
		}

		/// <summary>
		/// Any value that is not an EntityRef, including null, compares as equal (0). A null id on
		/// this record throws when compared.
		/// </summary>
		public virtual int CompareTo(object another)
		{
			EntityRef entvityRef = another as EntityRef;
			bool flag = entvityRef == null;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				result = this.id.CompareTo(entvityRef.id);
			}
			return result;
		}

		protected string GetOverrideOrDefault(string propertyName, string defaultValue)
		{
			return this.reference.GetOverrideOrDefault(this.id, propertyName, defaultValue);
		}

		protected int GetOverrideOrDefault(string propertyName, int defaultValue)
		{
			return this.reference.GetOverrideOrDefault(this.id, propertyName, defaultValue);
		}

		protected long GetOverrideOrDefault(string propertyName, long defaultValue)
		{
			return this.reference.GetOverrideOrDefault<long>(this.id, propertyName, defaultValue);
		}

		protected float GetOverrideOrDefault(string propertyName, float defaultValue)
		{
			return this.reference.GetOverrideOrDefault(this.id, propertyName, defaultValue);
		}

		protected bool GetOverrideOrDefault(string propertyName, bool defaultValue)
		{
			return this.reference.GetOverrideOrDefault(this.id, propertyName, defaultValue);
		}

		protected DateTime GetOverrideOrDefault(string propertyName, DateTime defaultValue)
		{
			return this.reference.GetOverrideOrDefault(this.id, propertyName, defaultValue);
		}

		protected List<string> GetOverrideOrDefault(string propertyName, List<string> defaultValue)
		{
			return this.reference.GetOverrideOrDefault<List<string>>(this.id, propertyName, defaultValue);
		}

		protected T GetOverrideOrDefault<T>(string propertyName, T defaultValue)
		{
			return this.reference.GetOverrideOrDefault<T>(this.id, propertyName, defaultValue);
		}

		/// <summary>
		/// Stores the store that the override helpers use. Subclasses that do not call this base
		/// must set reference themselves.
		/// </summary>
		public virtual void CacheReference(IReference iReference)
		{
			this.reference = iReference;
		}

		/// <summary>
		/// Does nothing here; TierCoefficientsRef overrides it to reset its static sorted list.
		/// </summary>
		public virtual void ClearCache()
		{

		}
	}
}
