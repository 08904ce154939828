using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The enemies of a level, made once and reused: a unit that dies or is left behind goes back to
	/// the pool, inactive, and comes out again for the next spawn of its type.
	/// </summary>
	public class UnitsPool
	{
		readonly Dictionary<string, List<Unit>> _freeUnits = new Dictionary<string, List<Unit>>();
		readonly Dictionary<Unit, string> _unitTypes = new Dictionary<Unit, string>();
		IReference _reference;

		/// <summary>
		/// Empties the pool for a new level. The place, chapter, appearance count and overrides choose
		/// the enemies' looks, which are the art's part.
		/// </summary>
		public void Init(string navMesh, string chapterId, int differentAppearances, IReference reference,
			Dictionary<string, EnemyAppearanceRef> enemyAppearanceOverrides)
		{
			_freeUnits.Clear();
			_unitTypes.Clear();
			_reference = reference;
		}

		/// <summary>
		/// Makes sure the pool holds a free unit for every entry of the list (a type listed twice
		/// needs two).
		/// </summary>
		public void CacheUnits(List<string> unitIds)
		{
			var needed = new Dictionary<string, int>();
			foreach (string id in unitIds)
			{
				int count;
				needed.TryGetValue(id, out count);
				needed[id] = count + 1;
			}

			foreach (var pair in needed)
			{
				List<Unit> free = GetFreeList(pair.Key);
				while (free.Count < pair.Value)
				{
					Unit unit = CreateUnit(pair.Key);
					if (unit == null)
						break;
					free.Add(unit);
				}
			}
		}

		/// <summary>
		/// A free unit of the type, set up from its reference; null when the type can't be made.
		/// </summary>
		public Unit GetUnit(string unitId)
		{
			List<Unit> free = GetFreeList(unitId);
			Unit unit;
			if (free.Count > 0)
			{
				unit = free[free.Count - 1];
				free.RemoveAt(free.Count - 1);
			}
			else
			{
				unit = CreateUnit(unitId);
			}

			if (unit != null)
				unit.InitByRef(_reference.Get<DefensiveUnitRef>(unitId));
			return unit;
		}

		/// <summary>
		/// Takes the unit back, inactive. Units the pool did not make are ignored.
		/// </summary>
		public void ReturnUnit(Unit unit)
		{
			string unitId;
			if (unit == null || !_unitTypes.TryGetValue(unit, out unitId))
				return;

			unit.gameObject.SetActive(false);
			List<Unit> free = GetFreeList(unitId);
			if (!free.Contains(unit))
				free.Add(unit);
		}

		List<Unit> GetFreeList(string unitId)
		{
			List<Unit> free;
			if (!_freeUnits.TryGetValue(unitId, out free))
				_freeUnits[unitId] = free = new List<Unit>();
			return free;
		}

		Unit CreateUnit(string unitId)
		{
			DefensiveUnitRef unitRef = _reference != null ? _reference.Get<DefensiveUnitRef>(unitId) : null;
			if (unitRef == null || string.IsNullOrEmpty(unitRef.prefab_path))
				return null;

			GameObject go = Utils.LoadAndInstantiate(unitRef.prefab_path);
			Unit unit = go != null ? go.GetComponent<Unit>() : null;
			if (unit == null)
			{
				Debug.LogWarning("Can't make unit " + unitId + " from " + unitRef.prefab_path);
				if (go != null)
					Object.Destroy(go);
				return null;
			}

			_unitTypes[unit] = unitId;
			go.SetActive(false);
			return unit;
		}
	}
}
