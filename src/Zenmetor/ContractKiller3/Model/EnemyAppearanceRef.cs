/*
 * Enemy appearance record linking an appearance tag, a navmesh, a chapter and head, body and leg
 * set ids to a pack.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class EnemyAppearanceRef : EntityRef, IPackRef
    {
        public string enemy_appearance_tag;
        public string navmesh_id;
        public string chapter_id;
        public string heads_set_id;
        public string bodies_set_id;
        public string legs_set_id;

        public string pack_id { get; set; }

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);

            // Empty navmesh and chapter ids become null, so later code only has to test for null;
            // the three set ids keep empty strings as they are.
            MakeNullIfEmpty(ref navmesh_id);
            MakeNullIfEmpty(ref chapter_id);
        }

        static void MakeNullIfEmpty(ref string s) { if (s != null && s.Length == 0) s = null; }
    }
}
