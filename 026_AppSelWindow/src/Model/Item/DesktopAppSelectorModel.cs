/*
 * Builds a tree of launchable Start Menu entries by walking the common and per-user Start Menu
 * folders through shell COM interfaces. Folders are kept when something survives inside them.
 * Shortcuts are kept when they have arguments or no target, or when they point to an existing .exe
 * file. LoadApps(AppSelectTreeViewModel) stores the view model, which SetDirectoryItem feeds
 * partial trees while GetDesktopItemsEx recurses; SetAllDirectoryItem then publishes the merged
 * tree and enables the view. The parameterless LoadApps builds the same shape without callbacks.
 * Kept items' bitmaps go into the shared ImageList under their ImageKey GUID string, and ReArrange
 * puts folders before files at each level.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AppSelWindow.AppSelectInterface;
using AppSelWindow.ViewModel;
using Native.ShellIcon;
using ShellDll;
using static ShellDll.ShellAPI;
using Image = System.Drawing.Image;
using Point = System.Windows.Point;

namespace AppSelWindow.Model.Item
{
    internal class DesktopAppSelectorModel
    {
        private static readonly object syncRoot = new object();
        private AppSelectTreeViewModel _selectTreeViewModel;
        /// <summary>
        /// The tree exposed to callers. LoadApps replaces it, and during a progressive load
        /// SetDirectoryItem appends every kept item to its top-level list.
        /// </summary>
        private DirectoryItem _desktopDirItem;
        private ImageList _imageList;
        private const int ResIdSystemToolsIcon = 109;
        private const int ResIdWin10StandAloneAppIcon = 19;
        private const int ResIdWin8StandAloneAppIcon = 1;
        /// <summary>
        /// Set by SetDesktopDirItemRoot and never cleared, so a second progressive load on the same
        /// instance leaves the root's name and icon as they were.
        /// </summary>
        private bool desktopDirItemRoot = false;
        /// <summary>
        /// Backs the double-checked lock in Instance. Because the constructor is public, objects
        /// created directly are separate from the shared one.
        /// </summary>
        private static volatile DesktopAppSelectorModel instance;
        public DesktopAppSelectorModel()
        {
            _desktopDirItem = new DirectoryItem();
            _imageList = new ImageList();
            // The large folder icon is added first without a key, at index 0, ahead of the
            // GUID-keyed item images added during loading.
            Image img = ShellIcon.GetLargeFolderIcon();
            _imageList.Images.Add(img);
        }

        public ImageSource Win10StandaloneApplicationIcon
        {
            get
            {
                // Each read loads the icon afresh, converts it to a frozen ImageSource and
                // disposes the icon, so callers receive a new object every time.
                Icon icon = ShellAPI.GetWin10StandloneApplicationsIcon(ResIdWin10StandAloneAppIcon);
                ImageSource imgSource = GetImageSourceFromIcon(icon);
                icon.Dispose();
                return imgSource;
            }
        }

        public ImageSource Win8StandaloneApplicationIcon
        {
            get
            {
                Icon icon = ShellAPI.GetWin8StandloneApplicationsIcon(ResIdWin8StandAloneAppIcon);
                ImageSource imgSource = GetImageSourceFromIcon(icon);
                icon.Dispose();
                return imgSource;
            }
        }

        public Image Win10StandaloneApplicationImage
        {
            get
            {
                Icon icon = ShellAPI.GetWin10StandloneApplicationsIcon(ResIdWin10StandAloneAppIcon);
                // ToBitmap produces a separate Bitmap that stays valid after the icon is disposed;
                // the caller owns it.
                Image img = icon.ToBitmap();
                icon.Dispose();
                return img;
            }
        }

        public Image Win10SystemToolsImage
        {
            get
            {
                Icon icon = ShellAPI.GetWin10SystemToolsIcon(ResIdSystemToolsIcon);
                Image img = icon.ToBitmap();
                icon.Dispose();
                return img;
            }
        }

        public ImageList ImageList => _imageList;

        public static BitmapSource loadBitmap(Bitmap source)
        {
            if (source != null)
            {
                // GetHbitmap creates a GDI bitmap handle that the finally block frees whether or
                // not conversion succeeds. A failed conversion is swallowed and yields null, as
                // does a null source.
                IntPtr ip = source.GetHbitmap();
                BitmapSource bitmapSource = null;

                try
                {
                    bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero, Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
                }
                catch (Exception)
                {
                   
                }
                finally
                {
                    DeleteObject(ip);
                }

                return bitmapSource;
            }

            return null;
        }

        public BitmapSource Win7StandaloneApplicationIcon
        {
            get
            {
                Bitmap img = ShellAPI.GetWin7StartMenuImage();
                // A null image from the shell helper returns null before any GDI handle is
                // created.
                if (img == null)
                {
                    return null;
                }

                return loadBitmap(img);
            }

           
        }

        private byte[] LoadImage(Bitmap bitmap)
        {
            // Encodes the bitmap as BMP bytes; any save failure returns null instead of throwing.
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
                    return memoryStream.ToArray();
                }
            }
            catch (Exception)
            {
                
            }

            return null;
        }

        private BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
            using (var memoryStream = new System.IO.MemoryStream())
            {
                bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
                // Save leaves the stream positioned at its end, so it is rewound before the
                // decoder reads it.
                memoryStream.Position = 0;

                var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memoryStream;
                // OnLoad makes EndInit read the whole stream, so the using block can dispose the
                // MemoryStream once the image is returned.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                return bitmapImage;
            }
        }

        public BitmapImage CreateImage(string path)
        {
            var ImageFile = new BitmapImage();
            ImageFile.BeginInit();
            // The path is taken as a relative URI, so a string that parses as an absolute URI
            // makes the Uri constructor throw.
            ImageFile.UriSource = new Uri(path, UriKind.Relative);
            ImageFile.EndInit();

            return ImageFile;
        }

        public DirectoryItem DesktopDirectoryItem
        {
            get
            {
                return _desktopDirItem;
            }
            set
            {
                _desktopDirItem = value;
            }
        }

        private void SetDesktopDirItemRoot(AppSelWindow.AppSelectInterface.AppType appType, string name, string path, Bitmap img)
        {
            // Only the first folder reached by GetDesktopItemsEx passes this check. Its display
            // name serves as both Name and Path of the root, with a fresh ImageKey.
            if (desktopDirItemRoot == false)
            {
                _desktopDirItem.Type = appType;
                _desktopDirItem.Name = name;
                _desktopDirItem.Path = path;
                _desktopDirItem.Icon = GetImageSourceFromBitmap(img);
                _desktopDirItem.Image = img;
                _desktopDirItem.ImageKey = System.Guid.NewGuid();
                desktopDirItemRoot = true;
            }
        }

        public bool LoadApps()
        {
            // Builds the tree without view-model callbacks and returns false only when an
            // exception escapes. If the common Start Menu lookup fails, DesktopDirectoryItem is
            // left unchanged and true is still returned.
            bool ret = true;
            try
            {
                DirectoryItem commonStartMenuDirectoryItem = new DirectoryItem();
                if (GetDirectoryItem(CSIDL.COMMON_STARTMENU, ref commonStartMenuDirectoryItem))
                {
                    DesktopDirectoryItem = commonStartMenuDirectoryItem;

                    DirectoryItem startMenuDirectoryItem = new DirectoryItem();
                    if (GetDirectoryItem(CSIDL.STARTMENU, ref startMenuDirectoryItem))
                    {
                        // User entries are appended after the common ones with no de-duplication,
                        // so an app listed in both menus appears twice.
                        foreach (var item in startMenuDirectoryItem.Items)
                        {
                            DesktopDirectoryItem.Items.Add(item);
                        }
                    }

                    // ReArrange puts folders before files. An empty list would make its Last()
                    // throw, which the catch below turns into false.
                    DesktopDirectoryItem.Items = ReArrange(DesktopDirectoryItem.Items);
                }
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Called for each kept item while GetDesktopItemsEx recurses. The item, nested or not, is
        /// appended to the root's top level, the whole list is re-sorted, and the view model gets a
        /// partial update flagged false. It needs _selectTreeViewModel, which only
        /// LoadApps(AppSelectTreeViewModel) sets.
        /// </summary>
        private void SetDirectoryItem(Item item = null)
        {
            if (item != null)
                DesktopDirectoryItem.Items.Add(item);
            DesktopDirectoryItem.Items = ReArrange(DesktopDirectoryItem.Items);
            _selectTreeViewModel.UpdateDirectoryItem(DesktopDirectoryItem, false);
        }

        private void SetAllDirectoryItem(DirectoryItem desktopDirectoryItem)
        {
            // Replaces the progressively built root with the finished tree, sends the update
            // flagged true as complete, and only then enables the view.
            desktopDirectoryItem.Items = ReArrange(desktopDirectoryItem.Items);
            DesktopDirectoryItem = desktopDirectoryItem;
            _selectTreeViewModel.UpdateDirectoryItem(DesktopDirectoryItem, true);
            _selectTreeViewModel.IsEnabled = true;
        }

        public bool LoadApps(AppSelectTreeViewModel selectTreeViewModel)
        {
            bool ret = true;
            // Stored before any enumeration because SetDirectoryItem calls into it during the
            // walk. Any exception later, including one from a null root, makes the method return
            // false.
            this._selectTreeViewModel = selectTreeViewModel;
            try
            {
                DirectoryItem commonStartMenuDirectoryItem = new DirectoryItem();
                if (GetDirectoryItemEx(CSIDL.COMMON_STARTMENU, ref commonStartMenuDirectoryItem))
                {
                    DirectoryItem startMenuDirectoryItem = new DirectoryItem();
                    if (GetDirectoryItemEx(CSIDL.STARTMENU, ref startMenuDirectoryItem))
                    {
                        foreach (var item in startMenuDirectoryItem.Items)
                        {
                            commonStartMenuDirectoryItem.Items.Add(item);
                        }
                    }
                    SetAllDirectoryItem(commonStartMenuDirectoryItem);
                }
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        private bool GetDirectoryItemEx(CSIDL folderID, ref DirectoryItem dirItem)
        {
            bool ret = false;

            try
            {
                IntPtr desktopFolderPtr;
                ShellAPI.SHGetDesktopFolder(out desktopFolderPtr);

                var desktopFolder =
                    (IShellFolder)Marshal.GetTypedObjectForIUnknown(desktopFolderPtr, typeof(IShellFolder));

                // A non-zero result means the special folder could not be located, so false is
                // returned and dirItem keeps its value.
                if (ShellAPI.SHGetSpecialFolderLocation(IntPtr.Zero, folderID,
                        out IntPtr specialFolderIdPtr) != 0) return ret;

                var displayName = new StringBuilder(260);

                Guid iid = ShellAPI.IID_IShellFolder;
                desktopFolder.BindToObject(specialFolderIdPtr, IntPtr.Zero, ref iid,
                    out IntPtr specialDesktopFolderPtr);

                var sepcialDesktopFolder =
                    (IShellFolder)Marshal.GetTypedObjectForIUnknown(specialDesktopFolderPtr, typeof(IShellFolder));
                DirectoryItem common = new DirectoryItem()
                {
                    Items = GetDesktopItemsEx(sepcialDesktopFolder)
                };

                // The first top-level subfolder becomes the returned root and loose top-level
                // files are added to it. With no subfolder, root is null: a top-level file then
                // throws and false is returned, while an entirely empty folder yields true with a
                // null dirItem.
                DirectoryItem root = common.Items.Where(x => x.ItemType == ItemType.Directory).ToList()
                    .FirstOrDefault() as DirectoryItem;
                foreach (var commonItem in common.Items)
                {
                    if (commonItem.ItemType == ItemType.File)
                    {
                        root.Items.Add(commonItem);
                    }

                    commonItem.IsExpanded = true;
                }

                dirItem = root;
                ret = true;
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        private List<Item> GetDesktopItemsEx(IShellFolder shellFolder)
        {
            // Recursive walk of one shell folder. Unlike GetDesktopItems, it initialises the root
            // once and reports each kept item to the view model as soon as it is built.
            var items = new List<Item>();

            IntPtr enumIdListPtr;
            // Hidden entries are enumerated along with folders and non-folders.
            shellFolder.EnumObjects(IntPtr.Zero, SHCONTF.FOLDERS | SHCONTF.NONFOLDERS | SHCONTF.INCLUDEHIDDEN,
                out enumIdListPtr);

            object value = Marshal.GetTypedObjectForIUnknown(enumIdListPtr, typeof(IEnumIDList));

            try
            {
                var enumIdList = (IEnumIDList)value;

                var childPidl = new IntPtr[1];
                int numReceived;
                // One STRRET buffer of MAX_PATH*2+4 bytes is allocated per call and reused for
                // every child's display name.
                var uFlags = Marshal.AllocCoTaskMem(MAX_PATH * 2 + 4);
                var displayName = new StringBuilder(MAX_PATH);
                // Next returns 0 (S_OK) while it delivers an item; any other value ends the loop.
                while (enumIdList.Next(1, out childPidl[0], out numReceived) == 0)
                {
                    shellFolder.GetDisplayNameOf(childPidl[0], SHGNO.NORMAL, uFlags);

                    // A non-zero result means the name could not be converted, so the entry is
                    // skipped.
                    if (StrRetToBuf(uFlags, childPidl[0], displayName, MAX_PATH) != 0)
                        continue;

                    var childAttributes = SFGAO.CONTENTSMASK | SFGAO.FOLDER;
                    shellFolder.GetAttributesOf(1, childPidl, ref childAttributes);
                    // Only the FOLDER bit decides between recursing and treating the entry as a
                    // shortcut file.
                    var isFolder = Convert.ToBoolean(childAttributes & SFGAO.FOLDER);
                    var isShortcut = Convert.ToBoolean(childAttributes & SFGAO.CONTENTSMASK);

                    // Per-entry failures are swallowed by the catch below, so one unreadable entry
                    // does not stop enumeration of its siblings.
                    try
                    {
                        if (isFolder)
                        {
                            // A folder whose display name is exactly "Data" is neither recursed
                            // into nor added.
                            if (displayName.ToString() == "Data")
                                continue;

                            Guid iid = ShellAPI.IID_IShellFolder;
                            shellFolder.BindToObject(childPidl[0], IntPtr.Zero, ref iid, out IntPtr specialDesktopFolderPtr);
                            var sepcialDesktopFolder =
                                (IShellFolder)Marshal.GetTypedObjectForIUnknown(specialDesktopFolderPtr, typeof(IShellFolder));

                            Bitmap img = ShellIcon.GetSmallFolderIcon();

                            SetDesktopDirItemRoot(AppSelWindow.AppSelectInterface.AppType.Desktop, displayName.ToString(),
                            displayName.ToString(), img);
                            DirectoryItem dirItem = new DirectoryItem
                            {
                                Type = AppSelWindow.AppSelectInterface.AppType.Desktop,
                                Name = displayName.ToString(),
                                Path = displayName.ToString(),
                                Icon = GetImageSourceFromBitmap(img),
                                Image = img,
                                ImageKey = System.Guid.NewGuid(),
                                Items = GetDesktopItemsEx(sepcialDesktopFolder)
                            };

                            // Children are collected before this check, so a folder is reported
                            // and kept only if something inside it survived filtering. Its image
                            // is still added to the ImageList either way.
                            if (dirItem.Items.Count > 0)
                            {
                                SetDirectoryItem(dirItem);
                                items.Add(dirItem);
                            }

                            _imageList.Images.Add(dirItem.ImageKey.ToString(), dirItem.Image);
                        }
                        else
                        {
                            IntPtr filenameUFlags = Marshal.AllocCoTaskMem(MAX_PATH * 2 + 4);

                            var filename = new StringBuilder(MAX_PATH);
                            // FORPARSING gives the full parsing name, which is handed to the
                            // shortcut reader and used as a fallback Path.
                            shellFolder.GetDisplayNameOf(childPidl[0], SHGNO.FORPARSING, filenameUFlags);
                            StrRetToBuf(filenameUFlags, childPidl[0], filename, MAX_PATH);

                            string targetFile = string.Empty;
                            string args = string.Empty;

                            // Entries whose extension is .ini, or whose shortcut cannot be read,
                            // are skipped.
                            if (false == GetShortcutTargetFile(filename.ToString(), out targetFile, out args))
                            {
                                continue;
                            }

                            // Shortcuts with arguments or without a resolved target are kept with
                            // the shortcut's own icon. Example: an empty target gives Path equal
                            // to the parsing name; target a.exe with arguments -x gives Path
                            // a.exe, and the arguments are not stored.
                            if (string.IsNullOrEmpty(targetFile) || !string.IsNullOrEmpty(args))
                            {
                                Bitmap img = ShellIcon.GetSmallIcon(filename.ToString());
                                FileItem root = new FileItem
                                {
                                    Type = AppSelWindow.AppSelectInterface.AppType.Desktop,
                                    Name = displayName.ToString(),
                                    Path = ((targetFile == "") ? filename.ToString() : targetFile),
                                    Image = img,
                                    Icon = GetImageSourceFromBitmap(img),
                                    ImageKey = System.Guid.NewGuid()
                                };

                                SetDirectoryItem(root);
                                items.Add(root);
                                _imageList.Images.Add(root.ImageKey.ToString(), root.Image);
                            }
                            else if (File.Exists(targetFile))
                            {
                                var fileExt = Path.GetExtension(targetFile);
                                // Otherwise the target must exist and its extension must
                                // lower-case to .exe. Shortcuts to other file types or to missing
                                // targets are dropped.
                                if (!string.IsNullOrEmpty(fileExt) && fileExt.ToLower() == ".exe")
                                {
                                    FileItem temp = new FileItem
                                    {
                                        Type = AppSelWindow.AppSelectInterface.AppType.Desktop,
                                        Name = displayName.ToString(),
                                        ImageKey = System.Guid.NewGuid()
                                    };
                                    // For system executables the icon comes from the shortcut
                                    // file, otherwise from the target executable.
                                    if (IsSystemFile(targetFile))
                                    {
                                        Bitmap img = ShellIcon.GetSmallIcon(filename.ToString());
                                        temp.Icon = GetImageSourceFromBitmap(img);
                                        temp.Image = img;
                                    }
                                    else
                                    {
                                        Bitmap img = ShellIcon.GetSmallIcon(targetFile);
                                        temp.Icon = GetImageSourceFromBitmap(img);
                                        temp.Image = img;
                                    }
                                    temp.Path = targetFile;
                                    SetDirectoryItem(temp);
                                    items.Add(temp);
                                    _imageList.Images.Add(temp.ImageKey.ToString(), temp.Image);
                                }
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
            finally
            {
                // Releases the enumerator's runtime callable wrapper even if the walk throws.
                Marshal.ReleaseComObject(value);
            }

            return items;
        }

        private bool GetDirectoryItem(CSIDL folderID, ref DirectoryItem dirItem)
        {
            // Non-progressive counterpart of GetDirectoryItemEx. ret starts true, so when the
            // special folder cannot be located, dirItem receives the new empty DirectoryItem and
            // true is returned. Only exceptions return false and leave dirItem unchanged.
            bool ret = true;
            DirectoryItem root = new DirectoryItem();

            try
            {
                IntPtr desktopFolderPtr;
                ShellAPI.SHGetDesktopFolder(out desktopFolderPtr);

                var desktopFolder =
                    (IShellFolder)Marshal.GetTypedObjectForIUnknown(desktopFolderPtr, typeof(IShellFolder));

                if (ShellAPI.SHGetSpecialFolderLocation(IntPtr.Zero, folderID,
                        out IntPtr specialFolderIdPtr) == 0)
                {
                    try
                    {
                        DirectoryItem desktopDirItem = new DirectoryItem();

                        var displayName = new StringBuilder(MAX_PATH);

                        Guid iid = ShellAPI.IID_IShellFolder;
                        desktopFolder.BindToObject(specialFolderIdPtr, IntPtr.Zero, ref iid, out IntPtr specialDesktopFolderPtr);
                        var sepcialDesktopFolder =
                            (IShellFolder)Marshal.GetTypedObjectForIUnknown(specialDesktopFolderPtr, typeof(IShellFolder));
                        desktopDirItem.Items = GetDesktopItems(sepcialDesktopFolder, desktopFolderPtr);

                        // Same reshaping as the progressive variant. The first top-level subfolder
                        // becomes the root and loose top-level files are added to it.
                        DirectoryItem common = desktopDirItem.Items.Where(x => x.ItemType == ItemType.Directory).ToList().FirstOrDefault() as DirectoryItem;
                        foreach (var item in desktopDirItem.Items)
                        {
                            if (item.ItemType == ItemType.File)
                            {
                                common.Items.Add(item);
                            }
                            item.IsExpanded = true;
                        }
                        root = common;
                    }
                    catch (Exception)
                    {
                        ret = false;
                    }
                }
            }
            catch (Exception)
            {
                ret = false;
            }

            if (ret)
            {
                dirItem = root;
            }

            return ret;
        }

        private static List<Item> ReArrange(List<Item> currentItems)
        {
            // Rebuilds one level: non-empty folders first, each copied and sorted recursively,
            // then files in their original order, with the final entry marked as last child.
            // Folder copies keep DisplayIcon, Icon, Image, Type and Name but not Path or ImageKey,
            // and are expanded; file items are reused as the same objects. Example: [FileA,
            // Dir1(empty), Dir2(FileB)] becomes [Dir2'(FileB), FileA], with FileA and FileB marked
            // last. An empty result makes Last() throw.
            List<Item> list = new List<Item>();
            foreach (var item in currentItems.Where(x => x.ItemType == ItemType.Directory).ToList())
            {
                DirectoryItem dirItem = item as DirectoryItem;
                if (dirItem.Items.Count > 0)
                {
                    DirectoryItem temp = new DirectoryItem();
                    temp.DisplayIcon = item.DisplayIcon;
                    temp.Icon = item.Icon;
                    temp.Image = item.Image;
                    temp.Type = item.Type;
                    temp.Name = item.Name;
                    temp.IsExpanded = true;
                    list.Add(temp);
                    temp.Items = ReArrange(dirItem.Items);
                }
            }

            foreach (var item in currentItems.Where(x => x.ItemType == ItemType.File).ToList())
            {
                FileItem fileItem = item as FileItem;
                list.Add(fileItem);
            }

            list.Last().IsLastChild = true;
            return list;
        }

        private bool IsSystemFile(string fileName)
        {
            bool isSystem = false;
            // An existing file counts as a system file when its version resource's company name
            // contains, and its description starts with, the platform vendor's name. Missing files
            // or absent version fields give false.
            if (File.Exists(fileName))
            {
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(fileName);
                if (info != null && info.CompanyName != null && info.FileDescription != null)
                {
                    isSystem = info.CompanyName.Contains("Microsoft") && info.FileDescription.StartsWith("Microsoft");

                }
            }
            
            return isSystem;
        }

        private List<Item> GetDesktopItems(IShellFolder shellFolder, IntPtr pIdl)
        {
            // Same filtering and icon choice as GetDesktopItemsEx, but with no view-model
            // callbacks or root initialisation. The pIdl argument is only passed down the
            // recursion.
            var items = new List<Item>();
            
            IntPtr enumIdListPtr;
            shellFolder.EnumObjects(IntPtr.Zero, SHCONTF.FOLDERS | SHCONTF.NONFOLDERS | SHCONTF.INCLUDEHIDDEN,
                out enumIdListPtr);

            object value = Marshal.GetTypedObjectForIUnknown(enumIdListPtr, typeof(IEnumIDList));

            try
            {
                var enumIdList = (IEnumIDList)value;

                var childPidl = new IntPtr[1];
                int numReceived;
                var uFlags = Marshal.AllocCoTaskMem(MAX_PATH * 2 + 4);
                var displayName = new StringBuilder(MAX_PATH);
                while (enumIdList.Next(1, out childPidl[0], out numReceived) == 0)
                {
                    shellFolder.GetDisplayNameOf(childPidl[0], SHGNO.NORMAL, uFlags);

                    if (StrRetToBuf(uFlags, childPidl[0], displayName, MAX_PATH) != 0)
                        continue;

                    var childAttributes = SFGAO.CONTENTSMASK | SFGAO.FOLDER;
                    shellFolder.GetAttributesOf(1, childPidl, ref childAttributes);
                    var isFolder = Convert.ToBoolean(childAttributes & SFGAO.FOLDER);
                    var isShortcut = Convert.ToBoolean(childAttributes & SFGAO.CONTENTSMASK);

                    try
                    {
                        if (isFolder)
                        {
                            if (displayName.ToString() == "Data")
                                continue;

                            Guid iid = ShellAPI.IID_IShellFolder;
                            shellFolder.BindToObject(childPidl[0], IntPtr.Zero, ref iid, out IntPtr specialDesktopFolderPtr);
                            var sepcialDesktopFolder =
                                (IShellFolder)Marshal.GetTypedObjectForIUnknown(specialDesktopFolderPtr, typeof(IShellFolder));
                            Bitmap img = ShellIcon.GetSmallFolderIcon();
                            DirectoryItem dirItem = new DirectoryItem
                            {
                                Type = AppSelWindow.AppSelectInterface.AppType.Desktop,
                                Name = displayName.ToString(),
                                Path = displayName.ToString(),
                                Icon = GetImageSourceFromBitmap(img),
                                Image = img,
                                ImageKey = System.Guid.NewGuid(),
                                Items = GetDesktopItems(sepcialDesktopFolder, specialDesktopFolderPtr)
                            };
                            if (dirItem.Items.Count > 0)
                            {
                                items.Add(dirItem);
                            }

                            // As in the progressive walk, the folder image is registered in the
                            // ImageList even when an empty folder is dropped.
                            _imageList.Images.Add(dirItem.ImageKey.ToString(), dirItem.Image);
                        }
                        else
                        {
                            IntPtr filenameUFlags = Marshal.AllocCoTaskMem(MAX_PATH * 2 + 4);

                            var filename = new StringBuilder(MAX_PATH);
                            shellFolder.GetDisplayNameOf(childPidl[0], SHGNO.FORPARSING, filenameUFlags);
                            StrRetToBuf(filenameUFlags, childPidl[0], filename, MAX_PATH);

                            string targetFile = string.Empty;
                            string args = string.Empty;

                            if (false == GetShortcutTargetFile(filename.ToString(), out targetFile, out args))
                            {
                                continue;
                            }

                            if (string.IsNullOrEmpty(targetFile) || !string.IsNullOrEmpty(args))
                            {
                                Bitmap img = ShellIcon.GetSmallIcon(filename.ToString());
                                FileItem root = new FileItem
                                {
                                    Type = AppSelWindow.AppSelectInterface.AppType.Desktop,
                                    Name = displayName.ToString(),
                                    Path = ((targetFile == "") ? filename.ToString() : targetFile),
                                    Image = img,
                                    Icon = GetImageSourceFromBitmap(img),
                                    ImageKey = System.Guid.NewGuid()
                                };

                                items.Add(root);
                                _imageList.Images.Add(root.ImageKey.ToString(), root.Image);
                            }
                            else if (File.Exists(targetFile))
                            {
                                var fileExt = Path.GetExtension(targetFile);
                                if (!string.IsNullOrEmpty(fileExt) && fileExt.ToLower() == ".exe")
                                {
                                    FileItem temp = new FileItem
                                    {
                                        Type = AppSelWindow.AppSelectInterface.AppType.Desktop,
                                        Name = displayName.ToString(),
                                        ImageKey = System.Guid.NewGuid()
                                    };

                                    if (IsSystemFile(targetFile))
                                    {
                                        Bitmap img = ShellIcon.GetSmallIcon(filename.ToString());
                                        temp.Icon = GetImageSourceFromBitmap(img);
                                        temp.Image = img;
                                    }
                                    else
                                    {
                                        Bitmap img = ShellIcon.GetSmallIcon(targetFile);
                                        temp.Icon = GetImageSourceFromBitmap(img);
                                        temp.Image = img;
                                    }
                                    temp.Path = targetFile;
                                    items.Add(temp);
                                    _imageList.Images.Add(temp.ImageKey.ToString(), temp.Image);
                                }
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
            finally
            {
                Marshal.ReleaseComObject(value);
            }

            return items;
        }

        public static bool GetShortcutTargetFile(string shortcutFilename, out string path, out string args)
        {
            // Reads a shortcut through the WSH Shortcut object. Returns false for an extension
            // equal to ".ini" (case-sensitive comparison), for a null shortcut object and on any
            // exception. A path that does not exist returns true with empty target and arguments.
            bool ret = true;

            path = string.Empty;
            args = string.Empty;
            try
            {
                if (".ini".Equals(Path.GetExtension(shortcutFilename)))
                {
                    return false;
                }

                if (File.Exists(shortcutFilename))
                {
                    var wshShell = new IWshRuntimeLibrary.WshShell();
                    var shortcut =
                        wshShell.CreateShortcut(shortcutFilename) as IWshRuntimeLibrary.IWshShortcut;

                    if (shortcut != null)
                    {
                        path = shortcut.TargetPath;
                        args = shortcut.Arguments;
                        if (!File.Exists(path))
                        {
                            // When the target does not exist, every " (x86)" substring is removed,
                            // so C:\Apps (x86)\a.exe becomes C:\Apps\a.exe. The result is not
                            // checked for existence again.
                            path = path.Replace(" (x86)", "");
                        }
                        Marshal.ReleaseComObject(shortcut);
                    }
                    else
                        ret = false;
                }
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        private string GetPath(IntPtr pidl)
        {
            // Converts the ID list to a file-system path through a 512-character buffer and
            // returns whatever text the call wrote.
            StringBuilder path = new StringBuilder(512);
            SHGetPathFromIDList(pidl, path);
            return path.ToString();
        }

        private static ImageSource GetImageSourceFromIcon(Icon hIcon)
        {
            try
            {
                // Returns null for a null icon, a zero handle or any conversion exception. The
                // result is frozen, which makes it immutable and usable from other threads.
                if (hIcon != null)
                {
                    if (hIcon.Handle == IntPtr.Zero)
                    {
                        return null;
                    }
                    var ico = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(hIcon.Handle, Int32Rect.Empty,
                        System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    ico.Freeze();
                    return ico;
                }
            }
            catch (ArgumentException)
            {
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Frees the GDI bitmap handles created by Bitmap.GetHbitmap in loadBitmap and
        /// GetImageSourceFromBitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        private static ImageSource GetImageSourceFromBitmap(Bitmap img)
        {
            try
            {
                if (img != null)
                {
                    // The HBITMAP is a separate GDI object, deleted in the finally block after
                    // conversion. A null bitmap or a failed conversion yields null.
                    IntPtr hBitmap = img.GetHbitmap();
                    try
                    {
                        var ico = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero,
                            Int32Rect.Empty,
                            BitmapSizeOptions.FromEmptyOptions());
                        ico.Freeze();
                        return ico;
                    }
                    finally
                    {
                        DeleteObject(hBitmap);
                    }
                }
            }
            catch (ArgumentException)
            {
            }
            catch (Exception)
            {
            }

            return null;
        }

        public static DesktopAppSelectorModel Instance
        {
            get
            {
                // Double-checked locking: the volatile field lets the unlocked first check see a
                // fully constructed instance, and the locked second check stops two threads from
                // each creating one.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new DesktopAppSelectorModel();
                    }
                }

                return instance;
            }
        }
    }
}
