/*
 * Tree node for a folder: a child list that starts empty, an ItemType.Directory tag, and fixed
 * 16×16 icon sizes plus a row height derived from them.
 */
using System.Collections.Generic;

namespace AppSelWindow.Model.Item
{
    public class DirectoryItem : Item
    {
        private const int NormalDirectoryNodeIconWidth = 16;
        private const int NormalDirectoryNodeIconHeight = 16;
        public List<Item> Items { get; set; }
        public DirectoryItem()
        {
            Items = new List<Item>();
            _itemType = ItemType.Directory;
        }

        public int DirHeight
        {
            get
            {
                // Row height is the icon height plus 5, so 16 + 5 = 21.
                return IconHeight + 5;
            }
        }

        public int IconWidth
        {
            get
            {
                return NormalDirectoryNodeIconWidth;
            }
        }

        public int IconHeight
        {
            get
            {
                return NormalDirectoryNodeIconHeight;
            }
        }
    }
}
