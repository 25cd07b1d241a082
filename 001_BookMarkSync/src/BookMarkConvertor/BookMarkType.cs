using Newtonsoft.Json;

namespace BookMarkConvertor
{
    public enum BookMarkType
    {
        /// <summary>
        /// Listed first, so it is value 0 and the default of an unset field.
        /// </summary>
        Unknown,
        
        [JsonProperty(PropertyName = "url")]
        URL,
        
        [JsonProperty(PropertyName = "folder")]
        Folder
    }
}
