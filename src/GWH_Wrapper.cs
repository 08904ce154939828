using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// THIS CLASS IS LEFT IN THE ROOT NAMESPACE (i.e. NOT IN ZENMETOR.CONTRACTKILLER3 SO THAT THE JAVA CAN CALL TO CLASSES BACK IN UNITY
/// 
/// </summary>
public class GWH_Wrapper
{

    public static GWH_Wrapper Instance { get { return _instance; } }
    
    /// <summary>
    /// Call this method first thing before using any GWH methods
    /// Call from zenmetor.contractkiller3.EnvManager.cs or from your current ekata class if you do not 
    /// have a relation to EnvManager such as when updating achievements.
    /// </summary>
    /// <param name="gluonID"></param>
    public static void Init(string gluonID)
    {
        // Only the first call creates the instance and initialises GWalletHelper. Later calls,
        // even with a different gluonID, are ignored.
        if (_instance == null)
        {
            Debug.Log("DDD: External Files Path " + AJavaTools.GameInfo.GetExternalFilesPath());
            _instance = new GWH_Wrapper();
            GWalletHelper.Init(Zenmetor.ContractKiller3.EnvComponent.Instance.gameObject, gluonID);

        }
    }

    /// <summary>
    /// Determines if a subscription matching the product id is recommended.
    /// </summary>
    /// <param name="prodid"></param>
    /// <returns></returns>
    public bool IsRecommended(string prodid)
    {
        if (!GWalletHelper.IsSubscriptionRecommendationAvailable())
            return false;

        if (CustomAndroidUtils.isGameLoaded && processingSub.Count > 0)
        {
            // Maps the short id to the store SKU so it can be compared with the full ids held in
            // processingSub.
            string prod = GetFullProductId(prodid);
            for (int i = 0; i < processingSub.Count; i++)
            {
                if (processingSub[i].Equals(prod))
                {
                    for (int a = 0; a < GWalletHelper.GetSubscriptionRecommendations().Count; a++)
                    {
                        Debug.Log("DDD: isRecommended " + processingSub[i] + " " + GWalletHelper.GetSubscriptionRecommendations()[a].m_storeSkuCode);
                        // A subscription still being processed that is also among the
                        // recommendations is not offered again.
                        if (processingSub[i] == GWalletHelper.GetSubscriptionRecommendations()[a].m_storeSkuCode) return false;
                    }
                    break;
                }
            }
        }

        for (int i = 0; i < GWalletHelper.GetSubscriptionRecommendations().Count; i++)
        {
            // This is a case-insensitive substring match, so a short id matches any recommended
            // SKU that contains it.
            if (GWalletHelper.GetSubscriptionRecommendations()[i].m_storeSkuCode.ToLower().Contains(prodid.ToLower()))
                return true;
        }

        return false;
    }

    public string GetFullProductId(string prodid)
    {
        string realID = String.Empty;

        // Only ids containing "sub" are looked up. If no recommendation matches, the result is an
        // empty string. Otherwise the id comes back unchanged.
        if (GWalletHelper.IsSubscriptionRecommendationAvailable() && prodid.Contains("sub"))
        {
            for(int i = 0; i < GWalletHelper.GetSubscriptionRecommendations().Count; i++)
            {
                GWSubscriptionRecommendation_Unity recom = GWalletHelper.GetSubscriptionRecommendations()[i];
                if (recom.m_storeSkuCode.ToLower().Contains(prodid.ToLower()))
                {
                    realID = GWalletHelper.GetSubscriptionRecommendations()[i].m_storeSkuCode;
                    break;
                }
            }

            return realID;
        }

        return prodid;
    }

    /// <summary>
    /// Returns true when recommendations are unavailable or when the id itself contains "sub".
    /// Returns false when any recommended SKU contains the id, and here the match is
    /// case-sensitive.
    /// </summary>
    public bool IsCoorespondingIAPSubRecommended(string id)
    {
        if (!GWalletHelper.IsSubscriptionRecommendationAvailable())
            return true;

        if (id.Contains("sub"))
            return true;

        for (int i = 0; i < GWalletHelper.GetSubscriptionRecommendations().Count; i++)
        {
            if(GWalletHelper.GetSubscriptionRecommendations()[i].m_storeSkuCode.Contains(id))
                return false;
        }

        return true;
    }

    private static GWH_Wrapper _instance = null;
    
    /// <summary>
    /// Full product ids of subscriptions in progress, compared by IsRecommended.
    /// </summary>
    public List<string> processingSub = new List<string>();
}
