/*
 * A serializable holder for the ad platform setting.
 */
using System;

namespace Framework
{
    [Serializable]
    public class AdsConfig
    {
        public AdsPlatform platform;
    }
}
