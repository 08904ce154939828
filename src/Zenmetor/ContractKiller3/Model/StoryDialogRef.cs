/*
 * Describes a story dialog by its placement, mission, and localized title and text ids. It holds
 * data only.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class StoryDialogRef : EntityRef {
		
		public StoryDialogPlacement placement; // optional

		public string mission; // optional

		public string lid_title; // optional

		public string lid_text; // optional
	}
}
