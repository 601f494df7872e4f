/*
 * Wraps the FTUE section of the JSON data and hands out its game tweak and progression tweak lists
 * as stored.
 */
using System.Collections.Generic;

namespace Core.Json.Areas
{
    public class FTUE
    {
        private FTUEJson ftueJson;

        public FTUE(FTUEJson ftueJson)
        {
            this.ftueJson = ftueJson;
        }

        public List<FTUEGameTweak> GetGameFTUETweaks()
        {
            return ftueJson.ftueGameTweaks;
        }

        public List<FTUEProgressionTweak> GetProgressionFTUETweaks()
        {
            return ftueJson.ftueProgressionTweaks;
        }

    }
}
