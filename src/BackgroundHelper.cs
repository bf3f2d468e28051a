using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.MyScripts.Controllers
{
    /// <summary>
    /// Gets the seasons' map backgrounds from their asset bundles. A bundle is downloaded once and
    /// then kept in the cache for the rest of the run; while a download runs the map shows the
    /// dummy background.
    /// </summary>
    public class BackgroundHelper
    {
        private const string BUNDLE_NAME = "MapBackground_";

        private static readonly Dictionary<int, tk2dSpriteCollectionData> _cache = new Dictionary<int, tk2dSpriteCollectionData>();
        private static tk2dSpriteCollectionData _dummy;

        public event Action<tk2dSpriteCollectionData, int, BackgroundLoadSource, bool> OnBackgroundLoaded;
        public event Action<tk2dSpriteCollectionData, int> OnBackgroundDummyDisplay;

        public BackgroundLoadSource GetBackgroundSource(int season)
        {
            tk2dSpriteCollectionData data;
            return _cache.TryGetValue(season, out data) && data != null
                ? BackgroundLoadSource.AssetBundleCache
                : BackgroundLoadSource.AssetBundleRemote;
        }

        /// <summary>
        /// Hands the season's background to OnBackgroundLoaded; fromStart is passed on with it.
        /// A background that is not cached yet is downloaded, with the dummy shown meanwhile.
        /// </summary>
        public IEnumerator LoadBackground(int season, bool fromStart)
        {
            BackgroundLoadSource source = GetBackgroundSource(season);
            if (source == BackgroundLoadSource.AssetBundleRemote)
            {
                if (OnBackgroundDummyDisplay != null)
                {
                    OnBackgroundDummyDisplay(GetDummy(), season);
                }
                yield return Download(season);
            }

            if (OnBackgroundLoaded != null)
            {
                OnBackgroundLoaded(_cache[season], season, source, fromStart);
            }
        }

        /// <summary>
        /// Downloads the next season's background ahead, so that switching to it is quick.
        /// </summary>
        public IEnumerator AdditionalCache(int season)
        {
            int next = season + 1;
            if (next < Constants.MAX_SEASON_COUNT && GetBackgroundSource(next) == BackgroundLoadSource.AssetBundleRemote)
            {
                yield return Download(next);
            }
        }

        /// <summary>
        /// The stand-in bundle holds no art: its collection keeps the background's sprite name.
        /// </summary>
        private static IEnumerator Download(int season)
        {
            yield return null;
            if (GetCached(season) == null)
            {
                _cache[season] = MakeCollection(BUNDLE_NAME + season);
            }
        }

        private static tk2dSpriteCollectionData GetCached(int season)
        {
            tk2dSpriteCollectionData data;
            _cache.TryGetValue(season, out data);
            return data;
        }

        private static tk2dSpriteCollectionData GetDummy()
        {
            if (_dummy == null)
            {
                _dummy = MakeCollection(BUNDLE_NAME + "Dummy");
            }
            return _dummy;
        }

        private static tk2dSpriteCollectionData MakeCollection(string name)
        {
            GameObject holder = new GameObject(name);
            UnityEngine.Object.DontDestroyOnLoad(holder);
            holder.SetActive(false);
            tk2dSpriteCollectionData data = holder.AddComponent<tk2dSpriteCollectionData>();
            data.spriteNames.Add(name);
            return data;
        }
    }
}
