/*
 * Plain data for a share post: post id, action and object types, text ids for the title and
 * description, an image URL, and posting and enabled flags.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class FacebookShareRef : EntityRef
	{
		public string post_id;
		
		public string action_type;
		
		public string object_type;
		
		public string lid_object_title;
		
		public string lid_object_description;
		
		public string object_image_url;
		
		public bool post_as_photo;
		
		public bool feed_post;
		
		public bool enabled;

		public FacebookShareRef() : base()
		{
			
		}
	}
}
