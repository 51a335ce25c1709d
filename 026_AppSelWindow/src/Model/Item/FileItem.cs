/*
 * Leaf node for a launchable entry, tagged ItemType.File, with fixed 16×16 icon dimensions.
 */
namespace AppSelWindow.Model.Item
{
    public class FileItem : Item
    {
        private const int DesktopFileGridHeight = 20;
        private const int DesktopNodeIconWidth = 16;
        private const int DesktopNodeIconHeight = 16;

        public FileItem()
        {
            _itemType = ItemType.File;
        }

        public int GridHeight
        {
            get
            {
                // Only Desktop-type entries get a 20-pixel grid row; any other AppType yields a
                // height of 0.
                if (_type != AppSelWindow.AppSelectInterface.AppType.Desktop)
                {
                    return 0;
                }

                return DesktopFileGridHeight;
            }
        }
        

        public int IconHeight
        {
            get
            {
                return DesktopNodeIconHeight;
            }
        }

        public int IconWidth
        {
            get
            {
                return DesktopNodeIconWidth;
            }
        }
    }
}
