// Stands in for the DTM framework's device UI (uFdiDtm.DeviceUI), which no registry serves: only what PrideRen.Ui uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using uDTM.Common;
using uFdiDtm.Common;
using uFdiDtm.DeviceUI.Dialog;
using uFdiDtm.DeviceUI.Model;
using uFdiDtm.DeviceUI.ViewModel.UIElements;

namespace uFdiDtm.DeviceUI
{
    /// <summary>
    /// The stub keeps only the state the example touches. UiDmsHandler hands each dialog to
    /// MessageBox.Show, with title and text swapped into that method's text-first order. The host
    /// base stores what its constructor gets but drops rootMenuList. Its EditContextManager is null
    /// until Initialize creates a fresh one, ignoring languageId, and Dispose sets it back to null.
    /// Setting ActiveEditContext raises ActiveEditContextChanged with the old and new context every
    /// time, even when the same context is set again.
    /// </summary>
    public delegate void CloseEventDelegate();

    /// <summary>
    /// A view that the frame opens, asks to release and closes.
    /// </summary>
    public interface IDeviceUIView : IDisposable
    {
        event CloseEventDelegate Close;
        bool Initialize();
        void OnOnlineStateChanged(bool state);
        void Refresh();
        bool PrepareToRelease();
    }

    /// <summary>
    /// Shows the device UI's dialogs as message boxes.
    /// </summary>
    public class UiDmsHandler : IUiDmsHandler, IDisposable
    {
        public MessageBoxResult ShowUserDialog(string title, string text, MessageBoxImage icon, MessageBoxButton buttons)
        {
            return MessageBox.Show(text, title, buttons, icon);
        }

        public void Dispose()
        {
        }
    }
}

namespace uFdiDtm.DeviceUI.Dialog
{
    public interface IUiDmsHandler
    {
        MessageBoxResult ShowUserDialog(string title, string text, MessageBoxImage icon, MessageBoxButton buttons);
    }
}

namespace uFdiDtm.DeviceUI.ViewModel.UIElements
{
    /// <summary>
    /// An entry of the navigation menu.
    /// </summary>
    public class EntryPoint
    {
    }
}

namespace uFdiDtm.DeviceUI.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class DeviceIdentificationHeaderViewModel : ViewModelBase
    {
        private string _DeviceName;
        private string _Description;
        private string _Vendor;
        private string _Version;
        private eLicenseType _LicenseType;
        private string _DeviceIcon;
        private string _ManufactureIcon;

        public string DeviceName { get { return _DeviceName; } set { _DeviceName = value; OnPropertyChanged("DeviceName"); } }
        public string Description { get { return _Description; } set { _Description = value; OnPropertyChanged("Description"); } }
        public string Vendor { get { return _Vendor; } set { _Vendor = value; OnPropertyChanged("Vendor"); } }
        public string Version { get { return _Version; } set { _Version = value; OnPropertyChanged("Version"); } }
        public eLicenseType LicenseType { get { return _LicenseType; } set { _LicenseType = value; OnPropertyChanged("LicenseType"); } }
        public string DeviceIcon { get { return _DeviceIcon; } set { _DeviceIcon = value; OnPropertyChanged("DeviceIcon"); } }
        public string ManufactureIcon { get { return _ManufactureIcon; } set { _ManufactureIcon = value; OnPropertyChanged("ManufactureIcon"); } }
    }

    /// <summary>
    /// The base of a device UI host: keeps what the frame hands in and the edit contexts' manager.
    /// </summary>
    public abstract class DeviceUiHostViewModelBase : ViewModelBase, IDisposable
    {
        protected IUiDmsHandler _UiDmsHandler;
        protected PackageInfo _PackageInfo;
        protected Dispatcher _Dispatcher;
        protected ILogger _Log;
        protected string _PackagePath;
        protected EditContextManager _EditContextManager;
        private bool _IsShowProgressView;

        protected DeviceUiHostViewModelBase(IUiDmsHandler uiDmsHandler, PackageInfo packageInfo, Dispatcher dispatcher, List<EntryPoint> rootMenuList, ILogger log)
        {
            _UiDmsHandler = uiDmsHandler;
            _PackageInfo = packageInfo;
            _Dispatcher = dispatcher;
            _Log = log;
        }

        public EditContextManager EditContextManager
        {
            get { return _EditContextManager; }
        }

        public bool IsShowProgressView
        {
            get { return _IsShowProgressView; }
            set { _IsShowProgressView = value; OnPropertyChanged("IsShowProgressView"); }
        }

        public void Initialize(int languageId)
        {
            _EditContextManager = new EditContextManager();
        }

        public abstract MessageBoxResult ShowMessageBox(string title, string messageBoxText, MessageBoxImage icon, MessageBoxButton buttons);

        public void Dispose()
        {
            OnDispose(true);
        }

        protected virtual void OnDispose(bool isDisposable)
        {
            _EditContextManager = null;
        }
    }
}

namespace uFdiDtm.DeviceUI.Model
{
    public class EditContextManager
    {
        private EditContext _ActiveEditContext;

        /// <summary>
        /// Raised with the old and the new context when the active one is set.
        /// </summary>
        public event Action<EditContext, EditContext> ActiveEditContextChanged;

        public EditContext ActiveEditContext
        {
            get { return _ActiveEditContext; }
            set
            {
                EditContext oldContext = _ActiveEditContext;
                _ActiveEditContext = value;
                ActiveEditContextChanged?.Invoke(oldContext, value);
            }
        }
    }
}
