/*
 * Holds strings matched to language JSON fields by name. CWASH_NOMONEY takes the cost as {0}, and
 * CWASH_RIDEHLP takes the key label as {0} and the cost as {1}.
 */
using Newtonsoft.Json;

namespace HandCarWash.DataTypes
{
    public class LanguageContainer
    {
        public string CWASH_BLOCKED;

        public string CWASH_CARBROKE;

        public string CWASH_NOMONEY;

        public string CWASH_NOWAY;

        public string CWASH_RIDEHLP;

        public string CWASH_UPSIDEDO;

        public string CWASH_WANTED;

        public string CWASH_WRONGWAY;

        [JsonProperty("0x4BC1F284")]
        public string BLIP_NAME;
    }
}
