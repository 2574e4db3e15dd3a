/*
 * Builds the view model that hosts a device UI. The constructor picks a string table for the DTM's
 * language, fills the identification header from package catalog data and from icon files under
 * the application data folder, calls the base Initialize, and then creates the status bar view
 * model. Apply and revert commands are created on first use and share the base dispatcher, edit
 * context manager and log. OnDispose releases those commands and the status bar before handing off
 * to the base class. Message boxes are passed on to the DMS handler.
 */
using PrideRen.Ui.ViewModel.Commands;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Input;
using uDTM.Common;
using uDTMBase.Common;
using uFdiDtm.Common;
using uFdiDtm.DataContracts;
using uFdiDtm.DataContracts.PackageInstanceManagement;
using uFdiDtm.DeviceUI;
using uFdiDtm.DeviceUI.Dialog;
using uFdiDtm.DeviceUI.ViewModel;
using uFdiDtm.DeviceUI.ViewModel.UIElements;

namespace PrideRen.Ui.ViewModel
{
    /// <summary>
    /// This class maintains the state of Device UI, implements all the commands and properties exposed to UI
    /// </summary>
    public class DeviceUiHostViewModel : DeviceUiHostViewModelBase
    {
        #region "Private members"

        /// <summary>
        /// Holds the apply command once ApplyCommnad has first been read. Only that getter assigns
        /// it, so OnDispose can cast it back to ApplyCommand.
        /// </summary>
        private System.Windows.Input.ICommand _ApplyCommand;

        /// <summary>
        /// Holds the revert command once RevertCommnad has first been read. Only that getter
        /// assigns it, which keeps the cast in OnDispose valid.
        /// </summary>
        private System.Windows.Input.ICommand _RevertCommand;

        private DtmInfo _DtmInfo;

        /// <summary>
        /// The constructor sets this to true. It is a separate field from _IsNavigationUnpinned, so
        /// setting one property does not change the other.
        /// </summary>
        private bool _IsNavigationPinned;

        private bool _IsNavigationUnpinned;

        private string _MenuName;

        /// <summary>
        /// These four labels are read once from the resource table in the constructor and never
        /// change afterwards. ResourceManager.GetString returns null when a key is missing, so a
        /// label can be null.
        /// </summary>
        private readonly string _RevertText;
        private readonly string _ApplyText;
        private readonly string _CancelText;
        private readonly string _CloseText;

        /// <summary>
        /// This table supplies every label in this class and is also handed to the status bar view
        /// model, so both show the same language.
        /// </summary>
        private ResourceManager _Resources;

        /// <summary>
        /// The empty defaults are replaced in the constructor by resource strings.
        /// </summary>
        private string _IdentificationDeviceName = string.Empty;
        private string _IdentificationDescription = string.Empty;

        /// <summary>
        /// The header is replaced as a whole object rather than edited field by field, and that
        /// raises one IdentificationHeader change notification.
        /// </summary>
        private DeviceIdentificationHeaderViewModel _IdentificationHeader;

        private FdtStatusBarViewModel _FdtStatusBarViewModel;
        #endregion

        #region "Public members"

        /// <summary>
        /// Gets or sets IdentificationHeader 
        /// </summary>
        public DeviceIdentificationHeaderViewModel IdentificationHeader
        {
            get { return _IdentificationHeader; }
            // Each setter stores the value and then raises a notification with the property's own
            // name as a string, so renaming a property means changing that string too.
            set { _IdentificationHeader = value; OnPropertyChanged("IdentificationHeader"); }
        }

        /// <summary>
        /// Gets or sets the status bar view model
        /// </summary>
        public FdtStatusBarViewModel FdtStatusBarViewModel
        {
            get { return _FdtStatusBarViewModel; }
            set { _FdtStatusBarViewModel = value; OnPropertyChanged("FdtStatusBarViewModel"); }
        }

        /// <summary>
        /// To set navigation pinned
        /// </summary>
        public bool IsNavigationPinned
        {
            get { return _IsNavigationPinned; }
            set { _IsNavigationPinned = value; OnPropertyChanged("IsNavigationPinned"); }
        }

        /// <summary>
        /// To set navigation unpinned
        /// </summary>
        public bool IsNavigationUnpinned
        {
            get { return _IsNavigationUnpinned; }
            set { _IsNavigationUnpinned = value; OnPropertyChanged("IsNavigationUnpinned"); }
        }

        /// <summary>
        /// property for host menu name
        /// </summary>
        public string MenuName
        {
            get { return _MenuName; }
            set
            {
                _MenuName = value;
                OnPropertyChanged("MenuName");
            }
        }

        /// <summary>
        /// Gets Revert
        /// </summary>
        public string RevertText
        {
            get
            {
                return _RevertText;
            }
        }

        /// <summary>
        /// Gets Apply
        /// </summary>
        public string ApplyText
        {
            get
            {
                return _ApplyText;
            }
        }

        /// <summary>
        /// Gets Cancel
        /// </summary>
        public string CancelText
        {
            get
            {
                return _CancelText;
            }
        }

        /// <summary>
        /// Gets Close
        /// </summary>
        public string CloseText
        {
            get
            {
                return _CloseText;
            }
        }

        /// <summary>
        /// Gets or sets IdentificationDeviceName 
        /// </summary>
        public string IdentificationDeviceName
        {
            get { return _IdentificationDeviceName; }
            set { _IdentificationDeviceName = value; OnPropertyChanged("IdentificationDeviceName"); }
        }

        /// <summary>
        /// Gets or sets IdentificationDescription 
        /// </summary>
        public string IdentificationDescription
        {
            get { return _IdentificationDescription; }
            set { _IdentificationDescription = value; OnPropertyChanged("IdentificationDescription"); }
        }
        #endregion

        /// <summary>
        /// Parameterized constructor for DeviceUiHostViewModel initialization
        /// </summary>
        public DeviceUiHostViewModel(IUiDmsHandler uiDmsHandler,
                                      PackageInfo packageInfo,
                                      DtmInfo dtmInfo,
                                      System.Windows.Threading.Dispatcher dispatcher,
                                      List<EntryPoint> rootMenuList,
                                        ILogger log)
            : base(uiDmsHandler, packageInfo, dispatcher, rootMenuList, log)
        {
            // Navigation starts pinned. _IsNavigationUnpinned keeps its default of false.
            _IsNavigationPinned = true;
            _MenuName = string.Empty;

            // This must be stored before the package path and Initialize are worked out below,
            // because both read from it.
            _DtmInfo = dtmInfo;

            // Set the Resource manager according to the selected locale
            _Resources = GetResourceManger(CultureInfo.GetCultureInfo((int)dtmInfo.LanguageID));
            // The fields are readonly, so they can only be assigned here. They are set directly,
            // which raises no change notification during construction.
            _ApplyText = _Resources.GetString("Res_Apply");
            _CloseText = _Resources.GetString("Res_Close");
            _RevertText = _Resources.GetString("Res_Revert");
            _CancelText = _Resources.GetString("Res_Cancel");
            _IdentificationDescription = _Resources.GetString("Res_Description");
            _IdentificationDeviceName = _Resources.GetString("Res_Device_Name");
            // MenuName goes through its property, so unlike the fields above it raises a change
            // notification.
            MenuName = _Resources.GetString("Res_Navigation_Menu");

            // Set the Device Identification header
            this.IdentificationHeader = new DeviceIdentificationHeaderViewModel()
            {
                DeviceName = _PackageInfo == null ? string.Empty : _PackageInfo.CatalogItem == null ? string.Empty : _PackageInfo.CatalogItem.GetDeviceName(),
                Description = dtmInfo.Descriptor,
                Vendor = _PackageInfo == null ? string.Empty : _PackageInfo.CatalogItem == null ? string.Empty : _PackageInfo.CatalogItem.ManufacturerName,
                Version = _PackageInfo == null ? string.Empty : _PackageInfo.CatalogItem == null ? string.Empty : _PackageInfo.CatalogItem.Version,
                LicenseType = _PackageInfo == null ? 0 : _PackageInfo.InstanceInfo == null ? 0 : _PackageInfo.InstanceInfo.LicenseType
            };

            // Set the icon for the Device Identification header
            _PackagePath = Path.Combine(_DtmInfo.AppDataPath, @"Package\");
            // _PackagePath ends with a separator because the @"Package\" argument keeps its
            // trailing backslash, so "{0}{1}" joins straight onto the package id. For example,
            // AppDataPath "C:\Data" and id "P1" give "C:\Data\Package\P1\Resources\Device.ico". If
            // the file or the catalog item is absent, DeviceIcon keeps the value the header view
            // model gives it.
            if (packageInfo?.CatalogItem != null && File.Exists(string.Format("{0}{1}\\Resources\\Device.ico", _PackagePath, packageInfo.CatalogItem.PackageId)))
            {
                this.IdentificationHeader.DeviceIcon = string.Format("{0}{1}\\Resources\\Device.ico", _PackagePath, packageInfo.CatalogItem.PackageId);
            }

            // Set the manufacturer icon for the Device Identification header
            if (packageInfo?.CatalogItem != null && File.Exists(string.Format("{0}{1}\\Resources\\Manufacturer.png", _PackagePath, packageInfo.CatalogItem.PackageId)))
            {
                // A PNG logo is preferred. The JPG is only tried when no PNG exists for the
                // package.
                this.IdentificationHeader.ManufactureIcon = string.Format("{0}{1}\\Resources\\Manufacturer.png", _PackagePath, packageInfo.CatalogItem.PackageId);
            }
            else if (packageInfo?.CatalogItem != null && File.Exists(string.Format("{0}{1}\\Resources\\Manufacturer.jpg", _PackagePath, packageInfo.CatalogItem.PackageId)))
            {
                // If neither file exists, or there is no catalog item, ManufactureIcon keeps
                // whatever value the header view model gave it.
                this.IdentificationHeader.ManufactureIcon = string.Format("{0}{1}\\Resources\\Manufacturer.jpg", _PackagePath, packageInfo.CatalogItem.PackageId);
            }

            // The language ID is passed to the base Initialize as an int, the same value that
            // chose the resource table above.
            Initialize((int)_DtmInfo.LanguageID);

            // The status bar is created last, after Initialize has run. It gets the same resource
            // table, dispatcher and current EditContextManager.
            this.FdtStatusBarViewModel = new FdtStatusBarViewModel(_DtmInfo, _Resources, _Dispatcher, this.EditContextManager);
        }

        #region "Private methods"

        /// <summary> 
        /// Provides the resource manager object as outcome based on locale of UI.
        /// </summary>
        /// <param name="culture">Culture of the UI</param>        
        private ResourceManager GetResourceManger(CultureInfo culture)
        {
            // English is the default language
            if (culture.Name == "en-US")
            {
                // The culture name must match exactly. For example, "de-AT" or "en-GB" matches no
                // branch and falls through to the English table at the end. Every branch loads its
                // table from this class's own assembly.
                return new ResourceManager("PrideRen.Ui.Resources.Strings.Resources-EN", typeof(DeviceUiHostViewModel).Assembly);
            }
            else if (culture.Name == "ru-RU")
            {
                return new ResourceManager("PrideRen.Ui.Resources.Strings.Resources-RU", typeof(DeviceUiHostViewModel).Assembly);
            }
            else if (culture.Name == "zh-CN")
            {
                return new ResourceManager("PrideRen.Ui.Resources.Strings.Resources-ZH", typeof(DeviceUiHostViewModel).Assembly);
            }
            else if (culture.Name == "fr-FR")
            {
                return new ResourceManager("PrideRen.Ui.Resources.Strings.Resources-FR", typeof(DeviceUiHostViewModel).Assembly);
            }
            else if (culture.Name == "de-DE")
            {
                return new ResourceManager("PrideRen.Ui.Resources.Strings.Resources-DE", typeof(DeviceUiHostViewModel).Assembly);
            }
            else if (culture.Name == "ja-JP")
            {
                return new ResourceManager("PrideRen.Ui.Resources.Strings.Resources-JA", typeof(DeviceUiHostViewModel).Assembly);
            }
            else if (culture.Name == "es-ES")
            {
                return new ResourceManager("PrideRen.Ui.Resources.Strings.Resources-ES", typeof(DeviceUiHostViewModel).Assembly);
            }
            else if (culture.Name == "it-IT")
            {
                return new ResourceManager("PrideRen.Ui.Resources.Strings.Resources-IT", typeof(DeviceUiHostViewModel).Assembly);
            }
            else
            {
                // English is also the fallback for any language not listed above. An LCID that
                // maps to no known culture makes CultureInfo.GetCultureInfo throw before this
                // method runs.
                return new ResourceManager("PrideRen.Ui.Resources.Strings.Resources-EN", typeof(DeviceUiHostViewModel).Assembly);
            }
        }

        #endregion

        #region "Public methods"

        /// <summary>
        /// Revert command binding for the host 
        /// </summary>
        public ICommand RevertCommnad
        {
            get
            {
                // The command is created on first read and then reused, so every binding shares
                // one instance. It captures _EditContextManager as it stands at that first read.
                if (this._RevertCommand == null)
                {
                    _RevertCommand = new RevertCommand(this._Dispatcher, _EditContextManager, _Log);
                }

                return this._RevertCommand;
            }
        }

        /// <summary>
        /// Apply command binding for the host 
        /// </summary>
        public ICommand ApplyCommnad
        {
            get
            {
                if (this._ApplyCommand == null)
                {
                    // This uses the same lazy pattern as RevertCommnad, with the same dispatcher,
                    // edit context manager and log.
                    _ApplyCommand = new ApplyCommand(this._Dispatcher, _EditContextManager, _Log);
                }

                return this._ApplyCommand;
            }
        }

        /// <summary>
        /// message box handling
        /// </summary>
        public override System.Windows.MessageBoxResult ShowMessageBox(string title, string messageBoxText, System.Windows.MessageBoxImage icon, System.Windows.MessageBoxButton buttons)
        {
            // Title, text, icon and buttons go unchanged to the DMS handler, and its result is
            // returned as is.
            return _UiDmsHandler.ShowUserDialog(title, messageBoxText, icon, buttons);
        }

        /// <summary>
        /// On Dispose
        /// </summary>
        protected override void OnDispose(bool isDisposable)
        {
            // Dispose managed resources.
            if (isDisposable)
            {
                // Each field is set to null after it is disposed, so a second call to OnDispose
                // skips objects that were already released.
                if (this._ApplyCommand != null)
                {
                    ((ApplyCommand)this._ApplyCommand).Dispose();
                    this._ApplyCommand = null;
                }

                if (this._RevertCommand != null)
                {
                    ((RevertCommand)this._RevertCommand).Dispose();
                    this._RevertCommand = null;
                }

                // Clearing the status bar goes through its property, so it also raises a change
                // notification for FdtStatusBarViewModel.
                if (this.FdtStatusBarViewModel != null)
                {
                    this.FdtStatusBarViewModel.Dispose();
                    this.FdtStatusBarViewModel = null;
                }
            }

            // The base class is called whether or not managed resources were released above.
            base.OnDispose(isDisposable);
        }
        #endregion
    }
}
