/*
 * Finds the apps installed for the current user as packages, reads each package's manifest, and
 * turns each listed app into a UAPModelInfo with a display name, tile icon, tile background colour
 * and app user model id. LoadApps drives the work: it filters the package list, calls
 * GetAppsInPackage for each package (which recurses into dependencies), and sorts the shared
 * _UAPList by display name. Helper methods resolve localized names through resource lookups,
 * search the install folder for a scaled tile image, and read application ids through native
 * package-info calls. GetDirectoryItem then turns _UAPList into PackageView objects in Packages
 * and returns the single store-app directory item. The class is reached through the lazily created
 * Instance, whose constructor only prepares lookup tables and OK/Cancel strings, so LoadApps must
 * run before GetDirectoryItem has anything to show.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Windows.ApplicationModel;
using Windows.Management.Deployment;

namespace AppSelWindow.Model.UAPApp
{
    /// <summary>
    /// Single shared model behind the app selector, built once through Instance and filled by
    /// LoadApps.
    /// </summary>
    public class UAPAppSelectorModel
    {
        /// <summary>
        /// Lock object for the double-checked creation in Instance.
        /// </summary>
        private static object syncRoot = new object();
        /// <summary>
        /// OK and Cancel captions read from a system resource library in Initialize; they stay null
        /// when that library cannot be loaded.
        /// </summary>
        private string _strOK;
        private string _strCancel;
        /// <summary>
        /// Directory item returned by GetDirectoryItem; its icon is taken from the store app's
        /// package when that package is found during loading.
        /// </summary>
        private AppSelWindow.Model.Item.DirectoryItem _storeAppDirectoryItem;
        private ObservableCollection<AppSelWindow.View.PackageView> _packages;
        /// <summary>
        /// Holds one background-filled tile per listed app, keyed by the string form of the app's
        /// ImageKey GUID.
        /// </summary>
        private System.Windows.Forms.ImageList _imageList;
        private bool _IsLoaded;
        /// <summary>
        /// Shared result list; GetAppsInPackage appends to it directly, including for dependency
        /// packages, and LoadApps clears it before each full load.
        /// </summary>
        private List<UAPModelInfo> _UAPList = new List<UAPModelInfo>();

        public ObservableCollection<AppSelWindow.View.PackageView> Packages
        {
            get
            {
                return _packages;
            }
        }

        /// <summary>
        /// Suffixes passed to Path.ChangeExtension to build exact tile file names next to the
        /// manifest's logo path.
        /// </summary>
        private List<string> _supportedTileExtensions = new List<string>();
        /// <summary>
        /// Wildcard suffixes appended to the logo's base name for directory searches; the first
        /// pattern that matches wins, so list order sets the preference.
        /// </summary>
        private List<string> _supportedTilePatterns = new List<string>();

        public UAPAppSelectorModel()
        {
            // Order matters: scale-100 variants with a trailing qualifier come first, so a 100%
            // image is chosen before larger scales when several exist.
            _supportedTilePatterns.Add(".scale-100_*.*");
            _supportedTilePatterns.Add(".scale-125_*.*");
            _supportedTilePatterns.Add(".scale-150_*.*");
            _supportedTilePatterns.Add(".scale-200_*.*");
            _supportedTilePatterns.Add(".scale-400_*.*");

            _supportedTilePatterns.Add(".scale-100.*");
            _supportedTilePatterns.Add(".scale-125.*");
            _supportedTilePatterns.Add(".scale-150.*");
            _supportedTilePatterns.Add(".scale-200.*");
            _supportedTilePatterns.Add(".scale-400.*");

            _supportedTilePatterns.Add(".contrast-black_scale-100.*");
            _supportedTilePatterns.Add(".contrast-black_scale-125.*");
            _supportedTilePatterns.Add(".contrast-black_scale-150.*");
            _supportedTilePatterns.Add(".contrast-black_scale-200.*");
            _supportedTilePatterns.Add(".contrast-black_scale-400.*");

            _supportedTilePatterns.Add(".*_scale-100.*");
            _supportedTilePatterns.Add(".*_scale-125.*");
            _supportedTilePatterns.Add(".*_scale-150.*");
            _supportedTilePatterns.Add(".*_scale-200.*");
            _supportedTilePatterns.Add(".*_scale-400.*");
            _supportedTilePatterns.Add(".*_scale-100_*.*");
            _supportedTilePatterns.Add(".*_scale-125_*.*");
            _supportedTilePatterns.Add(".*_scale-150_*.*");
            _supportedTilePatterns.Add(".*_scale-200_*.*");
            _supportedTilePatterns.Add(".*_scale-400_*.*");

            // With ChangeExtension, "Assets\Logo.png" and "scale-100.png" give
            // "Assets\Logo.scale-100.png", the name form scaled tile assets use.
            _supportedTileExtensions.Add("scale-100.png");
            _supportedTileExtensions.Add("scale-125.png");
            _supportedTileExtensions.Add("scale-150.png");
            _supportedTileExtensions.Add("scale-200.png");
            _supportedTileExtensions.Add("scale-400.png");

            _supportedTileExtensions.Add("scale-100.jpg");
            _supportedTileExtensions.Add("scale-125.jpg");
            _supportedTileExtensions.Add("scale-150.jpg");
            _supportedTileExtensions.Add("scale-200.jpg");
            _supportedTileExtensions.Add("scale-400.jpg");
            _supportedTileExtensions.Add("scale-80_contrast-standard.png");

            // The constructor sets up names and lists and reads the OK/Cancel strings, but loads
            // no apps; LoadApps must be called afterwards.
            _storeAppDirectoryItem = new AppSelWindow.Model.Item.DirectoryItem();
            _storeAppDirectoryItem.Name = AppSelWindow.Properties.Resources.strstoreapp;
            _storeAppDirectoryItem.Type = AppSelWindow.AppSelectInterface.AppType.UAP;
            _packages = new ObservableCollection<AppSelWindow.View.PackageView>();
            _imageList = new System.Windows.Forms.ImageList();
            // Goes through the ImageList property, which returns the same _imageList just created.
            ImageList.ImageSize = new System.Drawing.Size(30, 30);
            Initialize();
        }

        /// <summary>
        /// Builds a BitmapImage whose source is path read as a relative URI; the Begin/EndInit pair
        /// is needed before the image can be used.
        /// </summary>
        public BitmapImage CreateImage(string path)
        {
            // Create image object
            BitmapImage bi = new BitmapImage();

            // Begin initialization
            bi.BeginInit();

            // Set image source
            bi.UriSource = new Uri(path, UriKind.Relative);

            // End initialization
            bi.EndInit();

            return bi;
        }

        public string StoreApplicationIcon
        {
            get { return _storeAppDirectoryItem.DisplayIcon; }
        }

        public System.Windows.Forms.ImageList ImageList
        {
            get { return _imageList; }
        }

        public bool IsLoaded()
        {
            return _IsLoaded;
        }

        /// <summary>
        /// Returns false only when the package query or sorting throws; a package whose own
        /// processing fails is skipped without changing the result.
        /// </summary>
        public bool LoadApps()
        {
            bool bSuccess = true;
            try
            {
                _UAPList.Clear();
                // An empty user id asks PackageManager for the current user's packages;
                // development-mode, framework and resource packages and those without a name are
                // dropped, since they have no app tiles to show.
                List<Package> plist = new PackageManager().FindPackagesForUser(string.Empty).Where(x => (!string.IsNullOrEmpty(x.Id.FullName) && !string.IsNullOrEmpty(x.Id.Name) && !x.IsDevelopmentMode && !x.IsFramework && !x.IsResourcePackage)).ToList();
                foreach (Package package in plist)
                {
                    // Each call appends to _UAPList itself, so the per-package result is not
                    // needed here.
                    bool bresult = GetAppsInPackage(package, ref _UAPList);
                }
                if (_UAPList != null)
                {
                    // CompareTo is culture-aware, so the order follows the current culture's
                    // string rules.
                    _UAPList.Sort((c1, c2) => c1.DisplayName.CompareTo(c2.DisplayName));
                }
                // Set only when the whole pass finishes, so IsLoaded stays false after a load that
                // threw.
                _IsLoaded = bSuccess;
            }
            catch (Exception appexex)
            {
                bSuccess = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// Returns the first logo element in the Windows 8.0 manifest namespace, or null when there
        /// is none or the query throws.
        /// </summary>
        private System.Xml.Linq.XElement GetLogoPropertyElement(System.Xml.Linq.XDocument appxManifestDoc)
        {
            System.Xml.Linq.XElement logoProperty = null;
            try
            {
                System.Xml.Linq.XNamespace windows8namespace = System.Xml.Linq.XNamespace.Get(Constants.UWP_Win8ManifestSchema.Win8_DefaultXMLNamespace);
                var vElement = appxManifestDoc.Descendants(windows8namespace + Constants.UWP_Win8ManifestSchema.UAPLogoKey);
                if (vElement != null && vElement.Count() > 0)
                {
                    logoProperty = vElement.First();
                }
            }
            catch (Exception docex)
            {
                logoProperty = null;
            }
            return logoProperty;
        }

        /// <summary>
        /// Tries the Windows 10, then 8.1, then 8.0 manifest namespaces in turn and reports which
        /// one had visual elements; returns an empty list with None when none matched, and null
        /// only when an exception occurred.
        /// </summary>
        private List<System.Xml.Linq.XElement> GetVisualElements(System.Xml.Linq.XDocument appxManifestDoc, out UAPSchemaType schemaType)
        {
            schemaType = UAPSchemaType.None;
            var visualElementsList = new List<System.Xml.Linq.XElement>();
            try
            {
                // Windows 10 Schema
                System.Xml.Linq.XNamespace windows10namespace = System.Xml.Linq.XNamespace.Get(Constants.UWP_Win10ManifestSchema.UAPDefaultXMLNamespace);
                visualElementsList = appxManifestDoc.Descendants(windows10namespace + Constants.UWP_Win10ManifestSchema.UAPVisualElementsNode).ToList();
                var schemaResult = visualElementsList.Count() > 0 ? UAPSchemaType.UAP10 : UAPSchemaType.None;

                if (schemaResult == UAPSchemaType.None)
                {
                    // Windows 8.1 Schema
                    System.Xml.Linq.XNamespace windows81namespace = System.Xml.Linq.XNamespace.Get(Constants.UWP_Win8_1ManifestSchema.Win8_1_DefaultXMLNamesspace);
                    // The element name is the same in each schema; only the namespace differs,
                    // which is why the Windows 10 node constant is reused here.
                    visualElementsList = appxManifestDoc.Descendants(windows81namespace + Constants.UWP_Win10ManifestSchema.UAPVisualElementsNode).ToList();
                    schemaResult = visualElementsList.Count() > 0 ? UAPSchemaType.UAP81 : UAPSchemaType.None;

                    if (schemaResult == UAPSchemaType.None)
                    {
                        // Windows 8.0 Schema
                        System.Xml.Linq.XNamespace windows8namespace = System.Xml.Linq.XNamespace.Get(Constants.UWP_Win8ManifestSchema.Win8_DefaultXMLNamespace);
                        visualElementsList = appxManifestDoc.Descendants(windows8namespace + Constants.UWP_Win10ManifestSchema.UAPVisualElementsNode).ToList();
                        schemaResult = visualElementsList.Count() > 0 ? UAPSchemaType.UAP8 : UAPSchemaType.None;
                    }
                }
                schemaType = schemaResult;
            }
            catch (Exception docex)
            {
                visualElementsList = null;
            }
            return visualElementsList;
        }

        /// <summary>
        /// Reads one package's manifest, adds its listable apps to _UAPList, then repeats for the
        /// package's non-framework dependencies; any exception ends the work for this package and
        /// returns false, leaving entries already added in place.
        /// </summary>
        private bool GetAppsInPackage(Package package, ref List<UAPModelInfo> uapAppList)
        {
            bool bSuccess = true;
            try
            {
                UAPSchemaType schemaResult = UAPSchemaType.None;
                List<UAPModelInfo> uapModelInfoList = new List<UAPModelInfo>();
                List<System.Xml.Linq.XElement> elementsList = new List<System.Xml.Linq.XElement>();
                string installedLocationPath = package.InstalledLocation.Path;

                // The manifest is loaded from the package's install folder; a missing or
                // unreadable file throws and ends processing of this package.
                System.Xml.Linq.XDocument appxManifestXML = System.Xml.Linq.XDocument.Load(System.IO.Path.Combine(installedLocationPath, Constants.Common.UAPAppManifestFileName));

                uapModelInfoList.Clear();
                elementsList = GetVisualElements(appxManifestXML, out schemaResult);
                if (elementsList != null)
                {
                    if (schemaResult == UAPSchemaType.UAP8)
                    {
                        // Windows 8.0
                        var logoPropertyelement = GetLogoPropertyElement(appxManifestXML);
                    }

                    foreach (var element in elementsList)
                    {
                        var appListEntryProperty = element.Attribute(Constants.UWP_Win10ManifestSchema.UAPAppListEntryKey);
                        // An app is skipped only when its AppListEntry attribute is present and
                        // equals the "none" value, meaning it asks not to appear in app lists.
                        if (appListEntryProperty == null || !appListEntryProperty.Value.Equals(Constants.UWP_Win10ManifestSchema.UAPAppListEntryNoneValue))
                        {
                            UAPModelInfo modelInfo = new UAPModelInfo();
                            // The Application element that holds the visual elements carries the
                            // app id used to pick the matching app user model id.
                            string appId = element.Parent.Attribute(Constants.UWP_Win10ManifestSchema.UAPAppId).Value;
                            string displayName = element.Attribute(Constants.UWP_Win10ManifestSchema.UAPDisplayNameKey).Value;
                            string extractedName = ExtractDisplayName(installedLocationPath, package.Id.FullName, package.Id.Name, displayName);
                            if (!string.IsNullOrEmpty(extractedName))
                            {
                                modelInfo.DisplayName = extractedName;
                            }
                            else
                            {
                                modelInfo.DisplayName = package.Id.Name;
                            }

                            // The Square150x150 logo attribute may be absent; a null path then
                            // makes ExtractDisplayIcon return an empty string and the app is not
                            // added.
                            string defaultTilePath = element.Attribute(Constants.UWP_Win10ManifestSchema.UAPSquare150x150LogoKey)?.Value;
                            string displayIconPath = ExtractDisplayIcon(installedLocationPath, defaultTilePath);
                            // Indexing .Value directly means a missing background colour throws
                            // and ends processing of the whole package.
                            string bgColor = element.Attribute(Constants.UWP_Win10ManifestSchema.UAPBackgroundColorKey).Value;

                            string appuserid = GetAppUserModelId(package.Id.FullName, appId);
                            string fullname = package.Id.FullName;
                            // An app is listed only when its name, icon, colour, model id and full
                            // name are all present, so the package-name fallback set above never
                            // reaches the list.
                            if (!String.IsNullOrEmpty(extractedName) && !String.IsNullOrEmpty(displayIconPath) && !String.IsNullOrEmpty(bgColor) && !String.IsNullOrEmpty(appuserid) && !String.IsNullOrEmpty(fullname))
                            {
                                if (IsWindowsStoreApp(package.Id.Name))
                                {
                                    _storeAppDirectoryItem.DisplayIcon = displayIconPath;
                                }
                                modelInfo.DisplayName = extractedName;
                                modelInfo.ImagePath = displayIconPath;
                                // A fresh GUID per entry links this model to its image in
                                // _imageList.
                                modelInfo.ImageKey = Guid.NewGuid();
                                modelInfo.FullName = fullname;
                                modelInfo.AppUserModelId = appuserid;
                                // A transparent tile background is replaced by the default colour
                                // so the icon is drawn on a solid colour.
                                if (bgColor.Equals(Constants.UWP_Win10ManifestSchema.UAPDefaultTileBgColorTransparent))
                                {
                                    modelInfo.ImageBgColor = Constants.UWP_Win10ManifestSchema.UAPDefaultTileBgColor;
                                }
                                else
                                {
                                    modelInfo.ImageBgColor = bgColor;
                                }
                                // ColorConverter accepts forms such as "#FF0078D7" or named
                                // colours; an unparsable value throws and ends this package's
                                // processing.
                                var convertFromStringColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(modelInfo.ImageBgColor);

                                var convertedColor = System.Drawing.Color.FromArgb(convertFromStringColor.A, convertFromStringColor.R, convertFromStringColor.G, convertFromStringColor.B);
                                _imageList.Images.Add(modelInfo.ImageKey.ToString(), SetBkColor(modelInfo.ImagePath, convertedColor));
                                uapModelInfoList.Add(modelInfo);
                            }
                        }
                    }
                }
                // IsAllAppsAreUnique returns true only when the list is non-empty and every entry
                // shares the first entry's display name, so several ids with one name collapse to
                // a single entry while differing names are all kept; an empty list adds nothing.
                if (!IsAllAppsAreUnique(uapModelInfoList))
                {
                    // Some applications contains more than 1 id in the manifest, so add all the entries
                    foreach (var mInfo in uapModelInfoList)
                    {
                        _UAPList.Add(mInfo);
                    }
                }
                else
                {
                    // All display names are the same, so take just one copy
                    _UAPList.Add(uapModelInfoList.First());
                }
                // Dependencies are filtered like the top-level packages and processed recursively
                // into the same list, so an app reachable through several packages can be added
                // more than once.
                List<Package> plist = package.Dependencies.Where(x => (!x.IsDevelopmentMode && !x.IsFramework && !x.IsResourcePackage)).ToList();
                foreach (Package p in plist)
                {
                    bool bresult = GetAppsInPackage(p, ref _UAPList);
                }
            }
            catch (Exception packageex)
            {
                bSuccess = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// Opens the icon file at largeBmp, clears a 100x100 premultiplied-ARGB bitmap to color,
        /// and draws the icon stretched over it so transparent parts show the tile colour.
        /// </summary>
        public Bitmap SetBkColor(string largeBmp, Color color)
        {
            System.Drawing.Bitmap largeIcon = new System.Drawing.Bitmap(largeBmp);
            var bmp = new Bitmap(100, 100, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(color);
                g.DrawImage(largeIcon, new Rectangle(0, 0, bmp.Width, bmp.Height));
            }
            return bmp;
        }

        public List<UAPModelInfo> UAPModelList
        {
            get { return _UAPList; }
        }

        /// <summary>
        /// Sorts _UAPList and adds one PackageView per entry to Packages; Packages is not cleared
        /// here, so each call appends another set of views.
        /// </summary>
        public AppSelWindow.Model.Item.DirectoryItem GetDirectoryItem()
        {
            _UAPList.Sort((c1, c2) => c1.DisplayName.CompareTo(c2.DisplayName));
            try
            {
                foreach (UAPModelInfo mInfo in _UAPList)
                {
                    AppSelWindow.View.PackageView packageInfo = new AppSelWindow.View.PackageView();
                    packageInfo.DisplayName = mInfo.DisplayName;
                    packageInfo.ForegroundText = mInfo.DisplayName;
                    packageInfo.DisplayIcon = mInfo.ImagePath;
                    packageInfo.IconBackground = mInfo.ImageBgColor;
                    packageInfo.AppUserModelId = mInfo.AppUserModelId;
                    packageInfo.FullName = mInfo.FullName;
                    // Width comes from the system sizing-frame metric, so it follows the display
                    // settings.
                    packageInfo.Width = NativeMethods.GetSystemMetrics(SystemMetric.SM_CXSIZEFRAME); // resolution dependent metrics
                    _packages.Add(packageInfo);
                }
            }
            catch (Exception appsInfoex)
            {
            }
            return _storeAppDirectoryItem;
        }

        public string StrOK
        {
            get { return _strOK; }
        }

        public string StrCancel
        {
            get { return _strCancel; }
        }

        /// <summary>
        /// Searches dir (not subfolders) for files matching pattern and prefers one whose path
        /// contains "standard", such as a contrast-standard variant; returns false with an empty
        /// name when nothing matches or the search throws.
        /// </summary>
        private bool GetIconFileName(string dir, string pattern, out string fileName)
        {
            bool result = false;
            fileName = string.Empty;
            string standardFileName = string.Empty;
            try
            {
                string[] matchingFiles = Directory.GetFiles(dir + "\\", pattern);
                if (matchingFiles.Length > 0)
                {
                    standardFileName = matchingFiles.Where(x => { return (x.IndexOf("standard") != -1); }).ToList().FirstOrDefault();
                    if (standardFileName == null)
                    {
                        fileName = matchingFiles.First();
                    }
                    else
                    {
                        fileName = standardFileName;
                    }
                    result = true;
                }
            }
            catch 
            { 
            }
            return result;
        }

        /// <summary>
        /// True only when the list is non-empty and every entry's display name equals the first
        /// one's; an empty list gives false.
        /// </summary>
        private bool IsAllAppsAreUnique(List<UAPModelInfo> allAppsList)
        {
            bool bisUnique = false;
            var firstNode = allAppsList.FirstOrDefault();
            if(firstNode != null)
            {
                bisUnique = allAppsList.Where(x => (x.DisplayName.Equals(firstNode.DisplayName))).ToList().Count == allAppsList.Count;
            }
            return bisUnique;
        }

        /// <summary>
        /// Finds a usable tile image for the manifest logo path in four stages, stopping at the
        /// first hit: the exact file, exact scaled names from _supportedTileExtensions, wildcard
        /// patterns in the logo's own folder, then recursive searches below that folder. Returns an
        /// empty string when nothing is found or any step throws.
        /// </summary>
        private string ExtractDisplayIcon(string dir, string defaultTilePath)
        {
            string extractedIcon = string.Empty;
            string resultantIcon = string.Empty;
            try
            {
                // When defaultTilePath is null, Path.Combine throws and the catch returns an empty
                // string.
                string fullDefaultTilePath = System.IO.Path.Combine(dir, defaultTilePath);
                if (System.IO.File.Exists(fullDefaultTilePath))
                {
                    return fullDefaultTilePath;
                }
                foreach (string supportedExtension in _supportedTileExtensions)
                {
                    extractedIcon = string.Empty;
                    // fullDefaultTilePath is already rooted, so Combine returns the changed path
                    // unchanged.
                    extractedIcon = System.IO.Path.Combine(dir, System.IO.Path.ChangeExtension(fullDefaultTilePath, supportedExtension));
                    if (System.IO.File.Exists(extractedIcon))
                    {
                        resultantIcon = extractedIcon;
                        break;
                    }
                }

                if (string.IsNullOrEmpty(resultantIcon))
                {
                    string filePath = System.IO.Path.GetDirectoryName(fullDefaultTilePath);
                    string fileName = System.IO.Path.GetFileNameWithoutExtension(fullDefaultTilePath);
                    foreach (string supportedPattern in _supportedTilePatterns)
                    {
                        string destFileName = string.Empty;
                        // For "Assets\Logo.png" and ".scale-100_*.*" this searches Assets for
                        // "Logo.scale-100_*.*", e.g. a target-size or contrast variant.
                        if (GetIconFileName(filePath, fileName + supportedPattern, out destFileName))
                        {
                            resultantIcon = destFileName;
                            break;
                        }
                    }
                }

                if (string.IsNullOrEmpty(resultantIcon))
                {
                    string filePath = System.IO.Path.GetDirectoryName(fullDefaultTilePath);
                    string fileName = System.IO.Path.GetFileNameWithoutExtension(fullDefaultTilePath);
                    // Searches subfolders for a file named exactly as the logo without its
                    // extension, before trying the wildcard patterns recursively.
                    string[] foundFiles = Directory.GetFiles(filePath, fileName, SearchOption.AllDirectories);
                    if (foundFiles == null || foundFiles.Length == 0)
                    {
                        foreach (string supportedPattern in _supportedTilePatterns)
                        {
                            var searchString = fileName + supportedPattern;
                            foundFiles = Directory.GetFiles(filePath, searchString, SearchOption.AllDirectories);
                            if (foundFiles != null && foundFiles.Length > 0)
                            {
                                resultantIcon = foundFiles.FirstOrDefault();
                                break;
                            }
                        }
                    }
                    else
                    {
                        resultantIcon = foundFiles.FirstOrDefault(); // full name match
                    }
                }
            }
            catch (Exception direx)
            {
            }
            return resultantIcon;
        }

        /// <summary>
        /// Returns displayName unchanged when it is not an absolute URI, which holds for plain
        /// literal names. For resource references it tries a fixed series of resource keys, first
        /// against the package full name and then against the package's resources.pri file,
        /// returning the first non-blank string or an empty string when all fail.
        /// </summary>
        private string ExtractDisplayName(string dir, string packageFullName, string packageIdName, string displayName)
        {
            Uri resultantUri;
            if (!Uri.TryCreate(displayName, UriKind.Absolute, out resultantUri))
            {
                return displayName;
            }
            // First key puts the referenced path under the package's "resources" section, the
            // common place for strings.
            string resourceFile = string.Format("ms-resource://{0}/resources/{1}", packageIdName, resultantUri.AbsolutePath);
            var extractedValue = NativeMethods.ExtractStringFromPRIFile(packageFullName, resourceFile);
            if (!string.IsNullOrWhiteSpace(extractedValue))
            {
                return extractedValue;
            }
            resourceFile = string.Format("ms-resource://{0}/{1}", packageIdName, resultantUri.AbsolutePath);
            extractedValue = NativeMethods.ExtractStringFromPRIFile(packageFullName, resourceFile);
            if (!string.IsNullOrWhiteSpace(extractedValue))
            {
                return extractedValue;
            }
            extractedValue = NativeMethods.ExtractStringFromPRIFile(packageFullName, displayName);
            if (!string.IsNullOrWhiteSpace(extractedValue))
            {
                return extractedValue;
            }
            // This lookup reuses the key without the "resources" section built just above.
            string sourcePath = System.IO.Path.Combine(dir, "resources.pri");
            extractedValue = NativeMethods.ExtractStringFromPRIFile(sourcePath, resourceFile);
            if (!string.IsNullOrWhiteSpace(extractedValue))
            {
                return extractedValue;
            }
            // Tries the "resources" section with only the last path segment of the reference.
            resourceFile = string.Format("ms-resource://{0}/resources/{1}", packageIdName, resultantUri.Segments.Last());
            extractedValue = NativeMethods.ExtractStringFromPRIFile(sourcePath, resourceFile);
            if (!string.IsNullOrWhiteSpace(extractedValue))
            {
                return extractedValue;
            }
            // Joins every segment after the first, so a reference with a leading folder segment is
            // looked up without that folder.
            string qualifier = string.Concat(resultantUri.Segments.Skip(1));
            resourceFile = string.Format("ms-resource://{0}/{1}", packageIdName, qualifier);
            extractedValue = NativeMethods.ExtractStringFromPRIFile(sourcePath, resourceFile);
            if (!string.IsNullOrEmpty(extractedValue))
            {
                return extractedValue;
            }
            extractedValue = NativeMethods.ExtractStringFromPRIFile(sourcePath, displayName);
            if (!string.IsNullOrWhiteSpace(extractedValue))
            {
                return extractedValue;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the first model id whose part after the last '!' equals appId exactly; for
        /// "Pkg_1.0_x64__abc!App" the compared part is "App". Returns an empty string when none
        /// match.
        /// </summary>
        private string GetModelIdMatchesAppId(List<string> modelIds, string appId)
        {
            string resultantModelId = string.Empty;
            foreach (var modelId in modelIds)
            {
                string tempModelId = modelId;
                var interactionMarkerPosition = modelId.LastIndexOf('!');
                if (interactionMarkerPosition != -1)
                {
                    tempModelId = modelId.Substring(interactionMarkerPosition + 1);
                }
                if (tempModelId.Equals(appId))
                {
                    resultantModelId = modelId;
                    break;
                }
            }
            return resultantModelId;
        }

        /// <summary>
        /// Looser fallback: returns the first model id whose part after the last '!' contains appId
        /// anywhere, or an empty string.
        /// </summary>
        private string GetModelIdContainsAppId(List<string> modelIds, string appId)
        {
            string resultantModelId = string.Empty;
            foreach (var modelId in modelIds)
            {
                string tempModelId = modelId;
                var interactionMarkerPosition = modelId.LastIndexOf('!');
                if (interactionMarkerPosition != -1)
                {
                    tempModelId = modelId.Substring(interactionMarkerPosition + 1);
                }
                if (tempModelId.IndexOf(appId) != -1)
                {
                    resultantModelId = modelId;
                    break;
                }
            }
            return resultantModelId;
        }

        /// <summary>
        /// Uses the two-call pattern on GetPackageApplicationIds: the first call with a null buffer
        /// reports the needed byte length, the second fills the buffer. The handle is closed in
        /// finally even when a call throws, and the exception then propagates to the caller.
        /// </summary>
        private string GetAppUserModelId(string packageFullName, string appIdValue)
        {
            string appUserModelId = string.Empty;
            var packageInfoReferenceHandle = IntPtr.Zero;
            try
            {
                NativeMethods.OpenPackageInfoByFullName(packageFullName, 0, out packageInfoReferenceHandle);
                int length = 0;
                int count;
                NativeMethods.GetPackageApplicationIds(packageInfoReferenceHandle, ref length, null, out count);
                var buffer = new byte[length];
                NativeMethods.GetPackageApplicationIds(packageInfoReferenceHandle, ref length, buffer, out count);
                if (count > 1)
                {
                    // The buffer begins with count pointers followed by UTF-16 ids separated by
                    // nulls, so the text starts IntPtr.Size * count bytes in; on 64-bit with two
                    // ids that is 16 bytes.
                    var ids = Encoding.Unicode.GetString(buffer, IntPtr.Size * count, length - IntPtr.Size * count).Split('\0').ToList<string>();
                    appUserModelId = GetModelIdMatchesAppId(ids, appIdValue);
                    // An exact id match is preferred; the substring match is tried only when no
                    // exact match exists.
                    if (string.IsNullOrEmpty(appUserModelId))
                    {
                        appUserModelId = GetModelIdContainsAppId(ids, appIdValue);
                    }
                }
                else
                {
                    // With one id (or none) the remaining bytes are decoded as a single string
                    // without choosing by appId.
                    appUserModelId = Encoding.Unicode.GetString(buffer, IntPtr.Size * count, length - IntPtr.Size * count);
                }
            }
            finally
            {
                if (packageInfoReferenceHandle != IntPtr.Zero)
                {
                    NativeMethods.ClosePackageInfo(packageInfoReferenceHandle);
                }
            }
            return appUserModelId;
        }

        /// <summary>
        /// True only when the package identity name equals the store app's fixed name, which sets
        /// the directory item's icon.
        /// </summary>
        private bool IsWindowsStoreApp(string packageIdentityName)
        {
            if (packageIdentityName.Equals(Constants.Common.UAPWindowsStoreAppAppIdName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads a resource library from the system folder and reads string resources 800 and 801
        /// as the OK and Cancel captions, freeing the library afterwards; returns false only when
        /// an exception occurs.
        /// </summary>
        private bool Initialize()
        {
            bool bInitialized = true;
            try
            {
                var winPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
                string strWinPathFile = winPath + "\\" + Constants.Common.WindowsResourceDllName;
                IntPtr hLoaded = IntPtr.Zero;

                hLoaded = NativeMethods.LoadLibrary(strWinPathFile);
                if (hLoaded != IntPtr.Zero)
                {
                    _strOK = NativeMethods.GetStringResource(hLoaded, 800);
                    _strCancel = NativeMethods.GetStringResource(hLoaded, 801);
                    NativeMethods.FreeLibrary(hLoaded);
                }
            }
            catch (Exception regex)
            {
                bInitialized = false;
            }
            return bInitialized;
        }

        /// <summary>
        /// Double-checked locking: the outer null check avoids taking the lock once created, the
        /// inner check stops two threads from both constructing, and volatile makes the assigned
        /// instance visible to other threads.
        /// </summary>
        public static UAPAppSelectorModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new UAPAppSelectorModel();
                        }
                    }
                }
                return instance;
            }
        }

        private static volatile UAPAppSelectorModel instance;
    }

    /// <summary>
    /// Plain holder for one listed app; ImageKey matches the key of its tile in the selector
    /// model's image list.
    /// </summary>
    public class UAPModelInfo
    {
        private string strAppUserModelId_;
        private string strFullName_;
        private string strDisplayName_;
        private string strImagePath_;
        private string strBgColor_;
        private Guid imagekey_;
        public string AppUserModelId
        {
            get { return strAppUserModelId_; }
            set { strAppUserModelId_ = value; }
        }

        public string DisplayName
        {
            get { return strDisplayName_; }
            set { strDisplayName_ = value; }
        }

        public string ImagePath
        {
            get { return strImagePath_; }
            set { strImagePath_ = value; }
        }

        public string ImageBgColor
        {
            get { return strBgColor_; }
            set { strBgColor_ = value; }
        }

        public string FullName
        {
            get { return strFullName_; }
            set { strFullName_ = value; }
        }

        public Guid ImageKey
        {
            get { return imagekey_; }
            set { imagekey_ = value; }
        }
    }
}
