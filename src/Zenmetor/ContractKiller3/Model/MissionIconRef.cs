using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
   /// <summary>
   /// This table defines mission icons, when they are visible and if they are special icons (defined from mission_ids), this
   /// one overrides the regular ones (default or standard mission ones).  The row with the lowest priority is picked up
   /// </summary>
   public class MissionIconRef : EntityRef
   {
      /// <summary>
      /// Resource path to icon prefab to display.
      /// </summary>
      public string prefab_path;
      /// <summary>
      /// Mission type this is for or empty if it is a special icon defined by the mission ids.
      /// </summary>
      public string mission_type;
      /// <summary>
      /// Current weapon required to have to go onto this mission @optional.
      /// </summary>
      public string weapon_type;
      /// <summary>
      /// Mission ids or empty if this is not a special icon.
      /// </summary>
      public List<string> mission_ids;
      /// <summary>
      /// Determines priority agenst other icons, lower means higher priority.
      /// </summary>
      public int priority;

      /// <summary>
      /// Typed version of <see cref="mission_type" /> stored in <see cref="mission_type_parsed" />.
      /// </summary>
      public MissionType? mission_type_parsed { get; private set; }

      /// <summary>
      /// Typed version of <see cref="weapon_type" /> stored in <see cref="weapon_type_parsed" />.
      /// </summary>
      public WeaponType? weapon_type_parsed { get; private set; }

      /// <summary>
      /// Parsing happens once at cache time. Changes to the string fields after that are not picked
      /// up by the parsed properties.
      /// </summary>
      public override void CacheReference( IReference reference )
      {
         base.CacheReference( reference );

         // An empty string stays null, meaning "any". A name that does not match the enum goes to
         // EnumParseCache.Parse, and the value it returns is cast here.
         mission_type_parsed = string.IsNullOrEmpty( mission_type ) ? null : (MissionType?)EnumParseCache.Parse( typeof( MissionType ), mission_type );
         weapon_type_parsed = string.IsNullOrEmpty( weapon_type ) ? null : (WeaponType?)EnumParseCache.Parse( typeof( WeaponType ), weapon_type );
      }
   }
}
