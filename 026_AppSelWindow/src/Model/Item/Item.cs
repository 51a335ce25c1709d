/*
 * Base node shared by DirectoryItem and FileItem. It carries the display name, path and AppType, a
 * WPF Icon and a GDI Image, and the GUID key under which that image is stored in the ImageList. It
 * also holds the tree-layout flags IsLastChild and IsExpanded.
 */
using System;
using System.Windows.Media;
using AppSelWindow.AppSelectInterface;
using System.Drawing;
using AppSelWindow.ViewModel;

namespace AppSelWindow.Model.Item
{
    public class Item : BaseViewMode
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public AppType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public AppSelWindow.Model.Item.ItemType ItemType
        {
            get
            {
                return _itemType;
            }
            set
            {
                _itemType = value;
            }
        }

        public string DisplayIcon { get; set; }

        /// <summary>
        /// Set by ReArrange on the final entry of each level.
        /// </summary>
        private bool isLastChild = false;

        private Guid imageKey;

        private ImageSource iconSource;

        private Image image;

        protected AppType _type;

        /// <summary>
        /// Set by the DirectoryItem and FileItem constructors. ReArrange and the loaders filter on
        /// it, so changing it moves a node between the folder and file groups.
        /// </summary>
        protected ItemType _itemType;

        public ImageSource Icon
        {
            get
            {
                return iconSource;
            }
            set
            {
                iconSource = value;
            }
        }

        public Image Image
        {
            get
            {
                return image;
            }
            set
            {
                image = value;
            }

        }

        public Guid ImageKey
        {
            get
            {
                return imageKey;
            }
            set
            {
                imageKey = value;
            }
        }

        public bool IsLastChild
        {
            get
            {
                return isLastChild;
            }
            set
            {
                isLastChild = value;
            }
        }

        private bool isExpanded = true;

        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                isExpanded = value;
                // Only IsExpanded raises PropertyChanged here; changes to the other properties
                // after binding are not announced to the view.
                OnPropertyChanged("IsExpanded");
            }
        }
    }
}
