// Stand-in for Unity's Social API (UnityEngine.Social): forwards to the active social platform; until a plug-in
// activates one, a platform with no service answers (sign-in and achievement reports fail).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get
            {
                if (active == null)
                {
                    active = new OfflineSocialPlatform();
                }
                return active;
            }
            set { active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }
    }
}
