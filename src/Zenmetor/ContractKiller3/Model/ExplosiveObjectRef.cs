/*
 * WeaponRef subclass holding an explosive object's prefab, health, price, type, radius, level and
 * text id.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class ExplosiveObjectRef : WeaponRef, ILevelRef, ILocRef
	{
		public string prefab_path;
		
		public int health;
		
		public int price;
		
		public string type;
		
		public float radius;

		public ExplosiveObjectRef() : base()
		{
		}

		public string lid { get; set; }

		public int level { get; set; }
	}
}
