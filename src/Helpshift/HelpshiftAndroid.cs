/*
 * Exposes the Helpshift Android method surface as members that do nothing. Every body is empty
 * except getNotificationCount, which always returns 0, and the constructor does nothing. Calls
 * such as install, login, showConversation or handlePushNotification ignore their arguments and
 * never throw. Callers therefore compile and run against this class, but no support, push or FAQ
 * behaviour takes place.
 */
using System.Collections.Generic;

namespace Helpshift
{
		public class HelpshiftAndroid
		{
				public HelpshiftAndroid ()
				{
				}

				public void install ()
				{
				}

				public void registerSessionDelegates ()
				{
				}

				public  void registerForPushWithGcmId (string s)
				{
				}

				/// <summary>
				/// configMap, like every argument in this class, is never read, so passing null
				/// does not fail here.
				/// </summary>
				public void install (string apiKey, string domain, string appId, Dictionary<string, string> configMap)
				{
				}

				public void install (string apiKey, string domain, string appId)
				{
				
				}

				/// <summary>
				/// Returns 0 for both remote and local counts, so any unread count driven by it
				/// stays at zero.
				/// </summary>
				public int getNotificationCount (bool isRemote)
				{
						return 0;
				}

				public void setNameAndEmail (string userName, string email)
				{
				}

				public void setUserIdentifier (string identifier)
				{
				}

				public void login (string identifier, string name, string email)
				{
				}

				public void logout ()
				{
				}

				public void registerDeviceToken (string deviceToken)
				{					
				}

				public void leaveBreadCrumb (string breadCrumb)
				{
				}

				public void clearBreadCrumbs ()
				{
				}

				/// <summary>
				/// Both overloads and the WithMeta variant ignore their dictionaries, so no
				/// conversation screen is shown.
				/// </summary>
				public void showConversation (Dictionary<string,object> configMap)
				{
				}

				public void showConversation ()
				{
				}

				public void showConversationWithMeta (Dictionary<string,object> configMap)
				{
				}

				public void showFAQs ()
				{
				}

				public void showFAQs (Dictionary<string,object> configMap)
				{
				}

				public void showFAQsWithMeta (Dictionary<string,object> configMap)
				{
				}

				public void showFAQSection (string sectionPublishId)
				{
				}

				public void showFAQSection (string sectionPublishId, Dictionary<string,object> configMap)
				{
				}

				public void showFAQSectionWithMeta (string sectionPublishId, Dictionary<string,object> configMap)
				{
				}

				public void showSingleFAQ (string questionPublishId)
				{
				}

				public void showSingleFAQ (string questionPublishId, Dictionary<string,object> configMap)
				{
				}

				public void showSingleFAQWithMeta (string questionPublishId, Dictionary<string,object> configMap)
				{

				}

				public void updateMetaData (Dictionary<string,object> metaData)
				{
				}

				public void handlePushNotification (string issueId)
				{
				}

				public void handleLocalNotification (string issueId)
				{
						
				}

				public void pauseDisplayOfInAppNotification (bool pauseInApp)
				{
				}

				public void showAlertToRateAppWithURL (string url)
				{
				}

				public void registerForRemoteNotifications ()
				{
				}

				public void registerForLocalNotifications ()
				{
				}

				/// <summary>
				/// Does nothing, so this call sets up no deep-link handling.
				/// </summary>
				public void registerHelpshiftDeepLinking ()
				{
				}
		}
}
