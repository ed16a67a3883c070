/*
 * Struct bundling a FeatureType with two strings, collectEffect and icon.
 */
using LitJson;
using UnityEngine;
namespace valriren
{
    public struct ResourceInfo
    {
        public FeatureType featureType;
        public string collectEffect;
        public string icon;
    }
} // namespace valriren
