/*
 * A titled group of items, found by its Title.
 */
using System.Collections.Generic;

namespace UWPHelper
{
    public class Category
    {
        public string Title { get; set; }
        public List<Appliction> Applications { get; set; }
    }
}
