/*
 * Supplies SuperPack data in two ways. The online provider takes the A/B testing keys that start
 * with super_pack, stores each one's base URL with the platform placeholder replaced, and
 * registers a download of the file into the temporary cache. ReadDownloadedSuperPack later reads
 * each file, LZ4-decodes it when the header matches, parses it and merges the records. The offline
 * provider reads one fixed XML file from streaming assets. Both keep the first record per id and
 * return null on failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zenmetor.ABTesting;
using Zenmetor.DynamicContentPipeline;
using UnityEngine;

namespace DLC
{
    public class SuperPacksProvider : ISuperPacksProvider
    {
        /// <summary>
        /// Placeholder in URLs and registrations, replaced by the platform directory.
        /// </summary>
        const string PLATFORM = "__platform__";
        const string SUPER_PACK_PREFIX = "super_pack";
 
        /// <summary>
        /// Superpack key to base URL; cleared on each registration pass.
        /// </summary>
        readonly Dictionary<string, string> _registredSuperPacks = new Dictionary<string, string>();

        static string GetLocalFilename(string filename)
        {
            return Path.Combine(Application.temporaryCachePath, filename);
        }
 
        static byte[] GetConfigData(string filename)
        {
            var bytes = StorageManager.ReadFromLocation(filename);
            
            // Data with the recognized header is LZ4-decoded; any other data, null included, is
            // returned as read.
            if (null != bytes && Compression.LZ4Header.StartsWithZV(bytes, 0))
            {
                bytes = Compression.LZ4Decoder.Decode(new MemoryStream(bytes));
            }

            return bytes;
        }
        
        static string ApplyPlatform(string url)
        {
            return url.Replace(
                PLATFORM, 
                Zenmetor.DynamicContentPipeline.ContentLayout.platformDirectory
            );
        }
        
        public void RegisterSuperPacksForDownloading(ABTestingResolution resolution)
        {
            _registredSuperPacks.Clear();

            var resolutionData = new Dictionary<string, string>(resolution.Data);
            foreach (var key in resolutionData.Keys)
            {
                if(key.StartsWith(SUPER_PACK_PREFIX))
                {
                    // For example, 'a/__platform__/b.xml' gives the base 'a/__platform__', and
                    // then the placeholder becomes the platform directory. A value with no slash
                    // gives index -1, and Substring throws.
                    var index = resolutionData[key].LastIndexOf("/");
                    var baseUrl = resolutionData[key].Substring(0, index);
                    
                    RegisterSuperPack(key, ApplyPlatform(baseUrl));
                }
            }
        }
        
        public SuperPack ReadDownloadedSuperPack()
        {
            var result = new SuperPack();
            
            // Records from superpacks earlier in enumeration order win over later ones with the
            // same id, and each kept record gets its superpack's base URL. A missing or unreadable
            // file makes the whole result null, even if other files were read.
            foreach(KeyValuePair<string, string> superPack in _registredSuperPacks)
            {			
                byte[] fileBytes = null;
                try
                {
                    fileBytes = GetConfigData(GetSuperPackFilename(superPack.Key));
                }
                catch(Exception ex)
                {
                    Zenmetor.Crittercism.Crittercism.LogHandledException(ex);
                    return null;
                } 

                if (fileBytes == null)
                {
                    return null;
                }

                using(MemoryStream fileStream = new MemoryStream(fileBytes))
                {
                    var pack = SuperPack.CreateFromXML(fileStream);

                    foreach (var packRecord in pack.Records)
                    {
                        if (result.Records.Find(r => r.Id == packRecord.Id) == null)
                        {
                            packRecord.BaseUrl = superPack.Value;
                            result.Records.Add(packRecord);
                        }
                    }
                }
            }
            
            return result;
        }
        
        /// <summary>
        /// Registers the download per platform under the file name in the temporary cache.
        /// </summary>
        void RegisterSuperPack(string superPackKey, string baseUrl)
        {
            _registredSuperPacks.Add(superPackKey, baseUrl);
            
            CustomConfigs.RegisterABTestedDownloadableFileByPlatform(superPackKey, GetSuperPackFilename(superPackKey), PLATFORM);
        }
        
        string GetSuperPackFilename(string superPackKey)
        {
            return GetLocalFilename(superPackKey);
        }
    }

    public class SuperPacksProviderOffline : ISuperPacksProvider
    {
        /// <summary>
        /// Only this key is read offline, from AssetBundles/super_pack.xml under streaming assets.
        /// </summary>
        private readonly string[] OFFLINE_SUPER_PACKS =
        {
            "super_pack"
        };

        public void RegisterSuperPacksForDownloading(ABTestingResolution resolution)
        {
            
        }

        public SuperPack ReadDownloadedSuperPack()
        {
            SuperPack result = new SuperPack();
            // Any exception, such as a missing file, yields null instead of a partial result.
            try
            {
                foreach (var superPackKey in OFFLINE_SUPER_PACKS)
                {
                    var path = Path.Combine(Application.streamingAssetsPath + "/AssetBundles/", superPackKey + ".xml");
                    byte[] xmlContent = null;
                    xmlContent = File.ReadAllBytes(path);

                    if (xmlContent != null)
                    {
                        using (var xmlContentStream = new MemoryStream(xmlContent))
                        {
                            var pack = SuperPack.CreateFromXML(xmlContentStream);
                            foreach (var packRecord in pack.Records)
                            {
                                if (result.Records.Find(r => r.Id == packRecord.Id) == null)
                                {
                                    result.Records.Add(packRecord);
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception)
            {
                return null;
            }
            
            return result;
        }
    }
}
