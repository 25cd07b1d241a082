using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BookMarkConvertor
{
    /// <summary>
    /// The roots of the Bookmarks file; other roots are written back as they were read.
    /// </summary>
    public class BookMarkRoot
    {
        [JsonProperty("bookmark_bar")]
        public BookMarkDirectory BookmarkBar { get; set; }

        [JsonProperty("other")]
        public BookMarkDirectory Other { get; set; }

        [JsonProperty("synced")]
        public BookMarkDirectory Synced { get; set; }

        [JsonExtensionData]
        private IDictionary<string, JToken> unmodelled = new Dictionary<string, JToken>();
    }
}
