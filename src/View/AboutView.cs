/*
 * Builds a localized About panel for a device tool. The constructor picks a string table from the
 * DTM's language, asks the UI connector for package instance info and deserializes it, then merges
 * a theme dictionary, resolves image paths under the package folder and fills labels and values
 * from DtmInfo. The control is its own DataContext, so XAML bindings read CloseText,
 * DeviceInfoIcon, IdentificationHeader and the two Identification strings straight from it. Setup
 * runs in a fixed order: string table before CloseText, DataContext and icon path before
 * InitializeComponent, named elements only after it. OnCancel forwards to Close subscribers, and
 * Dispose drops the image, the handler and all held references.
 */
namespace PrideRen.Ui.View
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using PrideRen.Ui.ViewModel;
    using uFdiDtm.Common.Utility;
    using uFdiDtm.DeviceUI;
    using uFdiDtm.DeviceUI.ViewModel;
    using uDTM.Common;
    using uDTM.Core2;
    using uDTMBase.Common;

    /// <summary>
    /// Defines the <see cref="AboutView" />
    /// </summary>
    public partial class AboutView : UserControl, IDeviceUIView, IDisposable, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Defines the _IdentificationHeader
        /// </summary>
        private DeviceIdentificationHeaderViewModel _IdentificationHeader;

        /// <summary>
        /// Defines the _UDTMUIConnector
        /// </summary>
        protected IUDtmUIConnector2 _UDTMUIConnector;
        #endregion

        /// <summary>
        /// Gets or sets the IdentificationHeader
        /// </summary>
        public DeviceIdentificationHeaderViewModel IdentificationHeader
        {
            get { return _IdentificationHeader; }
            // Raises no PropertyChanged, so a binding that has already read the header does not
            // see a later replacement of the whole object.
            set { _IdentificationHeader = value; }
        }

        #region Private Members
        /// <summary>
        /// Defines the _ManufacturerLogo
        /// </summary>
        private string _ManufacturerLogo;

        /// <summary>
        /// Defines the _DeviceLogo
        /// </summary>
        private string _DeviceLogo;

        /// <summary>
        /// Defines the _DeviceInfoIcon
        /// </summary>
        private string _DeviceInfoIcon;

        /// <summary>
        /// Defines the _UiDmsHandler
        /// </summary>
        private UiDmsHandler _UiDmsHandler;

        /// <summary>
        /// Defines the _CloseText
        /// </summary>
        private readonly string _CloseText;

        /// <summary>
        /// Resources
        /// </summary>
        private System.Resources.ResourceManager _Resources;

        /// <summary>
        /// Defines the _IdentificationDeviceName
        /// </summary>
        private string _IdentificationDeviceName;

        /// <summary>
        /// Defines the _IdentificationDescription
        /// </summary>
        private string _IdentificationDescription;

        /// <summary>
        /// Defines the _Log
        /// </summary>
        private ILogger _Log;

        /// <summary>
        /// Defines the _DtmInfo
        /// </summary>
        private DtmInfo _DtmInfo;

        /// <summary>
        /// Defines the _OnClose
        /// </summary>
        private CloseEventDelegate _OnClose;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the DeviceInfoIcon
        /// </summary>
        public string DeviceInfoIcon
        {
            get { return _DeviceInfoIcon; }
            // Raises no change notification; the constructor assigns it before
            // InitializeComponent, so the binding finds the path already in place.
            set { _DeviceInfoIcon = value; }
        }

        /// <summary>
        /// Gets the CloseText
        /// </summary>
        public string CloseText { get { return _CloseText; } }

        /// <summary>
        /// Gets or sets the IdentificationDeviceName
        /// </summary>
        public string IdentificationDeviceName
        {
            get
            {
                return this._IdentificationDeviceName;
            }

            set
            {
                this._IdentificationDeviceName = value;
                // Notifies by a literal property name; renaming the property means changing this
                // string too, or bindings stop updating.
                this.OnPropertyChanged("IdentificationDeviceName");
            }
        }

        /// <summary>
        /// Gets or sets the IdentificationDescription
        /// </summary>
        public string IdentificationDescription
        {
            get
            {
                return this._IdentificationDescription;
            }

            set
            {
                this._IdentificationDescription = value;
                // Same rule as IdentificationDeviceName: the string must match the property name
                // exactly.
                this.OnPropertyChanged("IdentificationDescription");
            }
        }
        #endregion

        /// <summary>
        /// Defines the PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// On Property Changed
        /// </summary>
        /// <param name="propertyName">Name of Property</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The event is null while nobody has subscribed, and invoking it then would throw
            // NullReferenceException.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Defines the Close
        /// </summary>
        public event CloseEventDelegate Close
        {
            // Handlers are kept in _OnClose, which OnCancel invokes and Dispose clears, so
            // subscribers are dropped once the view is disposed.
            add { _OnClose += value; }
            remove { _OnClose -= value; }
        }

        public AboutView(uDTM.Common.ILogger log, uDTMBase.Common.DtmInfo dtmInfo, uDTM.Core2.IUDtmUIConnector2 dtmUIConnector)
        {
         
            // GetCultureInfo throws CultureNotFoundException for an LCID it does not know; this
            // happens before the try block, so such an error leaves the constructor.
            _Resources = GetResourceManger(System.Globalization.CultureInfo.GetCultureInfo((int)dtmInfo.LanguageID));
            // Read once here; CloseText has no setter, so the close caption stays fixed for the
            // view's lifetime.
            _CloseText = _Resources.GetString("Res_Close");
            this._DtmInfo = dtmInfo;
            this._Log = log;
            ////You need to implement IUDtmUIConnector interface where this call will return information about the device
            string packageInstanceInfo = dtmUIConnector.GetPackageInstanceInfo();

            if (string.IsNullOrEmpty(packageInstanceInfo) && this._Log != null)
            {
                // Returning here skips InitializeComponent, leaving the control without any of its
                // XAML content.
                this._Log.Error("DeviceUiHost::BeginLoadDeviceUI:Failed to initialize the view, PackageInstanceInfo is null or invalid");
                return;
            }

            // Turns the connector's serialized text into a PackageInfo, whose
            // CatalogItem.PackageId names the package folder and whose InstanceInfo carries the
            // license type.
            uFdiDtm.Common.PackageInfo packageInfo = DataContractSerializer<uFdiDtm.Common.PackageInfo>.Deserialize(packageInstanceInfo);
            if (packageInfo == null && this._Log != null)
            {
                this._Log.Error("DeviceUiHost::BeginLoadDeviceUI:Failed to initialize the view, unbale to deserialize PackageInstanceInfo");
                return;
            }
            // Everything from theme loading through OnLoadDeviceDetail is covered; any exception
            // is logged and the control stays only partly built.
            try
            {
                // Use to import the theme ResourceDictionary directory to current view
                string themeFile = string.Empty;

                // The Theme folder is looked up next to the executing assembly's file, not in the
                // working directory.
                string assemblyFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

              
                    if (Directory.Exists(Path.Combine(assemblyFolder, "Theme")))
                    {
                        string[] files = Directory.GetFiles(Path.Combine(assemblyFolder, "Theme\\"));
                        // A Theme folder that holds files uses the first .xaml among them, in the
                        // order GetFiles returns them.
                        if (files.Count() != 0)
                        {
                            // Equals is an ordinal, case-sensitive match, so a file named
                            // Dark.XAML is passed over.
                            themeFile = files.Where(file => Path.GetExtension(file).Equals(".xaml")).FirstOrDefault();
                            // If the folder has files but none ends in .xaml, nothing is merged
                            // and existing resources stay; the built-in fallback applies only to
                            // an empty or missing folder.
                            if (!string.IsNullOrEmpty(themeFile))
                            {
                                this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri(themeFile, UriKind.Absolute) });
                            }
                        }
                        else
                        {
                            // Clearing first leaves the built-in StandardTheme.xaml, loaded from
                            // this assembly's pack URI, as the only merged dictionary.
                            this.Resources.Clear();
                            this.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/PrideRen.Ui;Component/Theme/StandardTheme.xaml") });
                        }
                    }
                    else
                    {
                        this.Resources.Clear();
                        this.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/PrideRen.Ui;Component/Theme/StandardTheme.xaml") });
                    }
               
                
                // Set before InitializeComponent so bindings created while the XAML is parsed
                // resolve against this control's own properties.
                DataContext = this;

                // Device images are searched in the Package subfolder of the DTM's app data path,
                // inside a folder named by the catalog item's PackageId.
                string pkgPath = Path.Combine(_DtmInfo.AppDataPath, "Package");
                // PNG is preferred over JPG. If neither exists, or the package has no catalog
                // item, DeviceInfoIcon stays null and the image area shows nothing.
                if (packageInfo?.CatalogItem != null && File.Exists(Path.Combine(pkgPath, packageInfo.CatalogItem.PackageId + "\\\\Resources\\\\Device.png")))
                {
                    DeviceInfoIcon = Path.Combine(pkgPath, packageInfo.CatalogItem.PackageId + "\\\\Resources\\\\Device.png");
                }
                else if (packageInfo?.CatalogItem != null && File.Exists(Path.Combine(pkgPath, packageInfo.CatalogItem.PackageId + "\\\\Resources\\\\Device.jpg")))
                {
                    DeviceInfoIcon = Path.Combine(pkgPath, packageInfo.CatalogItem.PackageId + "\\\\Resources\\\\Device.jpg");
                }
                // Named elements such as txt_DtmVendor are null until this runs, so
                // OnLoadDeviceDetail must come after it.
                this.InitializeComponent();

                // Labels, values, header icons and the license marker are all filled from dtmInfo
                // and the deserialized package info here.
                this.OnLoadDeviceDetail(dtmInfo, packageInfo);
            }
            catch (Exception ex)
            {
                // Only the message and exception are logged; the partly built view is still
                // returned to the caller.
                this._Log.Exception("AboutView::Error in loading Theme File: " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Maps the culture name to one of eight string tables in this assembly. Only exact names
        /// match, so de-AT or en-GB fall to the English table.
        /// </summary>
        System.Resources.ResourceManager GetResourceManger(System.Globalization.CultureInfo culture)
        {
            if (culture.Name == "en-US")
            {
                return new System.Resources.ResourceManager("PrideRen.Ui.Resources.Strings.Resources-EN", typeof(AboutView).Assembly);
            }
            else if (culture.Name == "ru-RU")
            {
                return new System.Resources.ResourceManager("PrideRen.Ui.Resources.Strings.Resources-RU", typeof(AboutView).Assembly);
            }
            else if (culture.Name == "zh-CN")
            {
                return new System.Resources.ResourceManager("PrideRen.Ui.Resources.Strings.Resources-ZH", typeof(AboutView).Assembly);
            }
            else if (culture.Name == "fr-FR")
            {
                return new System.Resources.ResourceManager("PrideRen.Ui.Resources.Strings.Resources-FR", typeof(AboutView).Assembly);
            }
            else if (culture.Name == "de-DE")
            {
                return new System.Resources.ResourceManager("PrideRen.Ui.Resources.Strings.Resources-DE", typeof(AboutView).Assembly);
            }
            else if (culture.Name == "es-ES")
            {
                return new System.Resources.ResourceManager("PrideRen.Ui.Resources.Strings.Resources-ES", typeof(AboutView).Assembly);
            }
            else if (culture.Name == "it-IT")
            {
                return new System.Resources.ResourceManager("PrideRen.Ui.Resources.Strings.Resources-IT", typeof(AboutView).Assembly);
            }
            else if (culture.Name == "ja-JP")
            {
                return new System.Resources.ResourceManager("PrideRen.Ui.Resources.Strings.Resources-JA", typeof(AboutView).Assembly);
            }
            else
            {
                // English serves both en-US and every culture not listed above.
                return new System.Resources.ResourceManager("PrideRen.Ui.Resources.Strings.Resources-EN", typeof(AboutView).Assembly);
            }

        }
        /// <summary>
        /// Labels (txt_) and values (tb_) are paired by grid row in the XAML. The DTM group shows
        /// tb_DtmVendorName, tb_DtmVersion, tb_DtmDate and tb_FdtVersion. The device group shows
        /// tb_DeviceName, tb_Vendor, tb_DeviceVersion and tb_Date.
        /// </summary>
        private void OnLoadDeviceDetail(uDTMBase.Common.DtmInfo dtmInfo, uFdiDtm.Common.PackageInfo packageInfo)
        {
            // ResourceManager.GetString returns null for a key missing from the chosen table,
            // which leaves that header or label blank.
            grp_DTMInformation.Header = _Resources.GetString("Res_DTM_Information");          
            txt_DtmVendor.Text = _Resources.GetString("Res_Vendor");
            txt_DtmVersion.Text = _Resources.GetString("Res_DTM_Version");
            txt_DtmDate.Text = _Resources.GetString("Res_Date");
            txt_FDTVersion.Text = _Resources.GetString("Res_FDT_Version");


            grp_DeviceInformation.Header = _Resources.GetString("Res_Device_Information");
            txt_DeviceName.Text = _Resources.GetString("Res_Device_Name");

            txt_Version.Text = _Resources.GetString("Res_Version");
            // The same Res_Vendor string labels both the DTM vendor and the device vendor.
            txt_Vendor.Text = _Resources.GetString("Res_Vendor");
            txt_Date.Text = _Resources.GetString("Res_Date");


            // These two go through the notifying setters, so bindings pick them up even though
            // they are set after InitializeComponent.
            IdentificationDeviceName = _Resources.GetString("Res_Device_Name");
            IdentificationDescription = _Resources.GetString("Res_Description");

            tb_DeviceName.Text = dtmInfo.Name;
            tb_Vendor.Text = dtmInfo.VendorName;
            // Device and DTM groups both show dtmInfo.VendorName and dtmInfo.Date; the custom
            // format pads month and day, so the fifth of March prints as year-03-05.
            tb_Date.Text = dtmInfo.Date.ToString("yyyy-MM-dd");
            tb_DeviceVersion.Text = dtmInfo.Version.ToString();
            tb_DtmVendorName.Text = dtmInfo.VendorName;
            tb_DtmDate.Text = dtmInfo.Date.ToString("yyyy-MM-dd");
            // The DTM version and FDT version fields are fixed text, not read from dtmInfo.
            tb_DtmVersion.Text = "1.0.0.40";
            tb_FdtVersion.Text = "1.2";

            if (dtmInfo != null)
            {
                // A fresh header view model is built from the DTM's name and descriptor; the icon
                // and license assignments below go onto this instance.
                IdentificationHeader = new DeviceIdentificationHeaderViewModel() { DeviceName = dtmInfo.Name, Description = dtmInfo.Descriptor };

                // The trailing backslash lets the format strings below append PackageId directly
                // to the package folder.
                string packagePath = Path.Combine(_DtmInfo.AppDataPath, "Package\\");
                // DeviceIcon is set only when Device.ico exists; otherwise it keeps the view
                // model's default.
                if (packageInfo?.CatalogItem != null && File.Exists(string.Format("{0}{1}\\Resources\\Device.ico", packagePath, packageInfo.CatalogItem.PackageId)))
                {
                    IdentificationHeader.DeviceIcon =  string.Format("{0}{1}\\Resources\\Device.ico", packagePath, packageInfo.CatalogItem.PackageId);
                }
                // The manufacturer image prefers PNG and falls back to JPG; with neither present,
                // ManufactureIcon is left unset.
                if (packageInfo?.CatalogItem != null && File.Exists(string.Format("{0}{1}\\Resources\\Manufacturer.png", packagePath, packageInfo.CatalogItem.PackageId)))
                {
                    IdentificationHeader.ManufactureIcon = string.Format("{0}{1}\\Resources\\Manufacturer.png", packagePath, packageInfo.CatalogItem.PackageId);
                }
                else if (packageInfo?.CatalogItem != null && File.Exists(string.Format("{0}{1}\\Resources\\Manufacturer.jpg", packagePath, packageInfo.CatalogItem.PackageId)))
                {
                    IdentificationHeader.ManufactureIcon =  string.Format("{0}{1}\\Resources\\Manufacturer.jpg", packagePath, packageInfo.CatalogItem.PackageId);
                }

                //// set properties (rest are already set through data binding)
                if (packageInfo != null && packageInfo.InstanceInfo != null)
                {
                    // Copied whenever InstanceInfo exists, whatever license type it holds.
                    IdentificationHeader.LicenseType = packageInfo.InstanceInfo.LicenseType;
                }

                // Only a Trial license reveals TrailLicenseStack; nothing here hides it, so for
                // other licenses its XAML default visibility applies.
                if (packageInfo != null && packageInfo.InstanceInfo != null &&
                    packageInfo.InstanceInfo.LicenseType == uFdiDtm.Common.eLicenseType.Trial)
                {
                    TrailLicenseStack.Visibility = Visibility.Visible;
                }
            }
                
            // Marks the end of detail loading in the log.
            this._Log.Info("AboutView (-) OnLoadDeviceDetail");
        }

        /// <summary>
        /// The Initialize
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        public bool Initialize()
        {
            // Always reports success; all setup already happened in the constructor.
            return true;
        }

        /// <summary>
        /// Defines the OnOnlineStateChanged
        /// </summary>
        /// <param name="state">Status of Change</param>
        public void OnOnlineStateChanged(bool state)
        {
        }
        /// <summary>
        /// Defines the Refresh
        /// </summary>
        public void Refresh()
        {
        }
        /// <summary>
        /// The PrepareToRelease
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        public bool PrepareToRelease()
        {
            // Always allows release; no cleanup or check runs here, that is left to Dispose.
            return true;
        }

        /// <summary>
        /// Defines the Dispose
        /// </summary>
        public void Dispose()
        {
            // Runs the managed cleanup branch of Dispose(bool).
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Defines the Dispose
        /// </summary>
        /// <param name="isDisposable">Defines isDisposable</param>
        protected void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                // Img_Device is a named XAML element; clearing its Source drops the image
                // reference before the field itself is nulled.
                if (this.Img_Device != null)
                {
                    if (this.Img_Device.Source != null)
                    {
                        this.Img_Device.Source = null;
                    }
                    this.Img_Device = null;
                }

                if (this._UiDmsHandler != null)
                {
                    // Disposed and then nulled, so a second Dispose call finds null and skips it.
                    this._UiDmsHandler.Dispose();
                    this._UiDmsHandler = null;
                }

                this._IdentificationHeader = null;
                this._UDTMUIConnector = null;
                this._DtmInfo = null;
                // With _OnClose cleared, OnCancel after disposal raises nothing and former
                // subscribers are no longer referenced.
                this._OnClose = null;
                // Logging is unavailable after this point; code that runs after Dispose and calls
                // _Log would throw NullReferenceException.
                this._Log = null;
            }
        }
        /// <summary>
        /// To close the view
        /// </summary>
        /// <param name="sender">Object for the event</param>
        /// <param name="e">routed event argument for handler</param>
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // With no subscriber the cancel action does nothing; otherwise every attached Close
            // handler is called with no arguments.
            if (_OnClose != null)
            {
                
                this._OnClose();
            }
        }
      
    }
}
