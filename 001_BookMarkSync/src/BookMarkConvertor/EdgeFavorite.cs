using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BookMarkConvertor
{
    /// <summary>
    /// Edge's Bookmarks file. The fields that are not modelled (checksum, version, sync_metadata
    /// and the like) are written back as they were read.
    /// </summary>
    public class EdgeFavorite
    {
        [JsonProperty("roots")]
        public BookMarkRoot Roots { get; set; }

        [JsonExtensionData]
        private IDictionary<string, JToken> unmodelled = new Dictionary<string, JToken>();

        /// <summary>
        /// The tree of an Edge that has no Bookmarks file yet: the three empty root folders, in
        /// version 1 of the file format.
        /// </summary>
        public EdgeFavorite()
        {
            Roots = new BookMarkRoot
            {
                BookmarkBar = NewRootFolder(1, "Favorites bar"),
                Other = NewRootFolder(2, "Other favorites"),
                Synced = NewRootFolder(3, "Mobile favorites")
            };
            unmodelled["version"] = 1;
        }

        /// <summary>
        /// Reading a file starts from its own roots, not from the empty ones.
        /// </summary>
        [JsonConstructor]
        private EdgeFavorite(BookMarkRoot roots)
        {
            Roots = roots;
        }

        private static BookMarkDirectory NewRootFolder(uint id, string name)
        {
            return new BookMarkDirectory { ID = id, Name = name, DateAdded = DateTime.Now, DateModified = DateTime.Now };
        }
    }
}
