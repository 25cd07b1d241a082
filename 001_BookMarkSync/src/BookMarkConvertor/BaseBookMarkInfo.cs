using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BookMarkConvertor
{
    /// <summary>
    /// A node of Edge's Bookmarks file, read as a folder or a URL by its type. The id stays the
    /// string the file holds, and the fields that are not modelled (guid, date_last_used,
    /// meta_info and the like) are written back as they were read.
    /// </summary>
    [JsonConverter(typeof(BookMarkInfoConverter))]
    public abstract class BaseBookMarkInfo
    {
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        private string id;

        [JsonExtensionData]
        private IDictionary<string, JToken> unmodelled = new Dictionary<string, JToken>();

        [JsonIgnore]
        public uint ID
        {
            get { return uint.Parse(id); }
            set { id = value.ToString(); }
        }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonIgnore]
        public abstract BookMarkType Type { get; }

        /// <summary>
        /// On reading, the type has already chosen the class, so the value read is dropped.
        /// </summary>
        [JsonProperty("type")]
        private string TypeName
        {
            get { return GetTypeName(Type); }
            set { }
        }

        /// <summary>
        /// The name that BookMarkType's attribute gives the type in the file.
        /// </summary>
        public static string GetTypeName(BookMarkType type)
        {
            return typeof(BookMarkType).GetField(type.ToString()).GetCustomAttribute<EnumMemberAttribute>().Value;
        }
    }

    /// <summary>
    /// Reads a node as a BookMarkDirectory when its type is the folder's, and as a BookMarkUrl
    /// otherwise. Writing is left to the serializer.
    /// </summary>
    public class BookMarkInfoConverter : JsonConverter
    {
        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(BaseBookMarkInfo).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject node = JObject.Load(reader);
            BaseBookMarkInfo info;
            if ((string)node["type"] == BaseBookMarkInfo.GetTypeName(BookMarkType.Folder))
            {
                info = new BookMarkDirectory();
            }
            else
            {
                info = new BookMarkUrl();
            }
            serializer.Populate(node.CreateReader(), info);
            return info;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
