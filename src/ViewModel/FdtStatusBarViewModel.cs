/*
 * A status-bar view model that turns DTM state, dataset state, device health, user role and
 * pending edits into localized texts and pack-URI icons for binding. Each setter raises a property
 * change. The constructor calls UpdateStatusBarInfo. That method maps the DtmInfo state machine to
 * a communication status and, for most states, a data source. It then sets the dataset state,
 * resets device health to the not-supported case, and subscribes to active-context changes. The
 * public Update methods first check the Dispatcher; when called from another thread, they queue
 * themselves again with BeginInvoke, so properties are only written on the dispatcher thread. Raw
 * status keys are stored first and then replaced by resource texts, and CommunicationInProgress
 * depends on that order.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using uDTM.Common;
using uDTM.DataTypes;
using uDTMBase.Common;
using uFdiDtm.DeviceUI.Model;
using uFdiDtm.DeviceUI.ViewModel;

namespace PrideRen.Ui.ViewModel
{
    public class FdtStatusBarViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Source of the user role, the state machine and the dataset state. UpdateDataSourceState
        /// also reads StateMachine to pick between the device and dataset texts. It must not be
        /// null when UpdateStatusBarInfo runs, because the switch there reads StateMachine without
        /// a check.
        /// </summary>
        private DtmInfo _DtmInfo;
        private Dispatcher _Dispatcher;
        private EditContextManager _EditContextManager;
        
        /// <summary>
        /// Context whose HasChanges drives the ChangesInDevice icon; it is set only by
        /// ActiveEditContextChanged.
        /// </summary>
        private EditContext _ActiveEditContext;
        /// <summary>
        /// Supplies every localized text by key; all status, tooltip and role strings are looked up
        /// here at the time of each update.
        /// </summary>
        private ResourceManager _Resources;
        /// <summary>
        /// Briefly holds a raw key such as "Connected" during UpdateCommunicationStatus, then the
        /// localized text that replaces it.
        /// </summary>
        private string _CommunicationStatus;
        private ImageSource _CommStatusIcon;
        private ImageSource _InstanceDataSetState;
        private ImageSource _DatasourceState;
        private string _DataSourceStatus;
        private string _DtmDatasetTooltip;
        private string _User;
        private ImageSource _DeviceHealth;
        private string _DeviceHealthTooltip;
        /// <summary>
        /// Starts collapsed, and the CommunicationInProgress setter only accepts a new value once
        /// the status holds the localized connected text.
        /// </summary>
        private Visibility _CommunicationInProgress = Visibility.Collapsed;
        private ImageSource _ChangesInDevice;
        private ImageSource _DirectMode;

        public string CommunicationStatus
        {
            get => this._CommunicationStatus;

            set
            {
                this._CommunicationStatus = value;
                this.OnPropertyChanged("CommunicationStatus");
            }
        }

        public ImageSource CommStatusIcon
        {
            get => this._CommStatusIcon;

            set
            {
                this._CommStatusIcon = value;
                this.OnPropertyChanged("CommStatusIcon");
            }
        }

        public ImageSource InstanceDataSetState
        {
            get => this._InstanceDataSetState;

            set
            {
                this._InstanceDataSetState = value;
                this.OnPropertyChanged("InstanceDataSetState");
            }
        }

        public ImageSource DatasourceState
        {
            get => this._DatasourceState;

            set
            {
                this._DatasourceState = value;
                this.OnPropertyChanged("DatasourceState");
            }
        }

        public string DataSourceStatus
        {
            get => this._DataSourceStatus;

            set
            {
                this._DataSourceStatus = value;
                this.OnPropertyChanged("DataSourceStatus");
            }
        }

        public string DtmDataSetTooltip
        {
            get => _DtmDatasetTooltip;

            set
            {
                this._DtmDatasetTooltip = value;
                this.OnPropertyChanged("DtmDataSetTooltip");
            }
        }

        public string User
        {
            get => this._User;

            // The getter does not return the value set. A raw role such as "operator" becomes the
            // Res_UserRole text, then " : ", then the Res_Operator text.
            set
            {
                this._User = this._Resources.GetString("Res_UserRole") + " : " + this.GetUserLevel(value);
                this.OnPropertyChanged("User");
            }
        }

        public ImageSource DeviceHealth
        {
            get => this._DeviceHealth;

            set
            {
                this._DeviceHealth = value;
                this.OnPropertyChanged("DeviceHealth");
            }
        }

        public string DeviceHealthTooltip
        {
            get => this._DeviceHealthTooltip;

            set
            {
                this._DeviceHealthTooltip = value;
                this.OnPropertyChanged("DeviceHealthTooltip");
            }
        }

        public Visibility CommunicationInProgress
        {
            get => _CommunicationInProgress;

            // Values are dropped unless the field holds the Res_Connected text, which
            // UpdateCommunicationStatus stores there for "Connected".
            set
            {
                if (_CommunicationStatus == this._Resources.GetString("Res_Connected"))
                {
                    // For example, with the status showing the Res_Connected text, setting Visible
                    // here is kept and raised; with the Res_Standby text showing, the same
                    // assignment is ignored and no change is raised.
                    _CommunicationInProgress = value;
                    OnPropertyChanged("CommunicationInProgress");
                }
            }
        }

        public ImageSource ChangesInDevice
        {
            get => this._ChangesInDevice;

            set
            {
                this._ChangesInDevice = value;
                this.OnPropertyChanged("ChangesInDevice");
            }
        }

        public ImageSource DirectMode
        {
            get => _DirectMode;

            set
            {
                _DirectMode = value;
                OnPropertyChanged("DirectMode");
            }
        }

        /// <summary>
        /// All four arguments are stored before UpdateStatusBarInfo runs, because it needs the
        /// dispatcher, the resources and DtmInfo at once. If the constructor runs off the
        /// dispatcher thread, most of the initial values arrive later through queued calls.
        /// </summary>
        public FdtStatusBarViewModel(DtmInfo dtmInfo, ResourceManager resource, Dispatcher dispatcher, EditContextManager editContextManager)
        {
            this._DtmInfo = dtmInfo;
            this._Dispatcher = dispatcher;
            this._EditContextManager = editContextManager;
            this._Resources = resource;
            this.UpdateStatusBarInfo();
        }

        /// <summary>
        /// Can be called again to refresh the whole bar from the current DtmInfo; the event
        /// subscription at the end is kept single across calls.
        /// </summary>
        public void UpdateStatusBarInfo()
        {
            // When any link of the user chain is null, User is left as it was, which is null on
            // the first call.
            if (this._DtmInfo != null && this._DtmInfo.UserInfo != null && this._DtmInfo.UserInfo.FDTUserInformation != null)
            {
                // The string form of UserLevel goes through the User setter, which turns a known
                // role name into its localized text and adds the role label before it.
                this.User = this._DtmInfo.UserInfo.FDTUserInformation.UserLevel.ToString();
            }

            // The connecting and disconnecting states only change the communication status, so the
            // data source keeps whatever it showed before. For example, moving from connectedOK to
            // disconnecting leaves the device text and icon in place.
            switch (this._DtmInfo.StateMachine)
            {
                case DTMState.executed:
                case DTMState.instantiated:
                case DTMState.configuredOK:
                case DTMState.connectedNOK:
                case DTMState.disconnectedNOK:
                case DTMState.parameterized:
                case DTMState.zombie:
                    this.UpdateCommunicationStatus("Standby");
                    this.UpdateDataSourceState("Dataset");
                    break;

                case DTMState.connecting:
                    this.UpdateCommunicationStatus("Connecting");
                    break;

                case DTMState.connectedOK:
                    // Setting "Connected" also makes CommunicationInProgress writable, because the
                    // stored status then becomes the Res_Connected text.
                    this.UpdateCommunicationStatus("Connected");
                    this.UpdateDataSourceState("Device");

                    break;
                case DTMState.disconnecting:
                    this.UpdateCommunicationStatus("Disconnecting");
                    break;

                default:
                    this.UpdateCommunicationStatus("Standby");
                    this.UpdateDataSourceState("Dataset");
                    break;
            }

            // The dataset icon and tooltip come from DtmInfo's current data state on every
            // refresh.
            this.UpdateDtmDatasetState(this._DtmInfo.DtmDataState);

            // -1 falls to the default case of UpdateDeviceStatus, so each refresh resets health to
            // the passive icon with the Res_NotSupported tooltip.
            UpdateDeviceStatus(-1);

            if (_EditContextManager != null)
            {
                // Removed first, so that a repeated refresh keeps a single subscription.
                _EditContextManager.ActiveEditContextChanged -= ActiveEditContextChanged;
                _EditContextManager.ActiveEditContextChanged += ActiveEditContextChanged;
            }
        }

        /// <summary>
        /// Moves the Changed handler from the previous context to the new one so that only the
        /// active context updates ChangesInDevice. The icon itself is not recomputed here.
        /// </summary>
        private void ActiveEditContextChanged(EditContext oldContext, EditContext newContext)
        {
            if (oldContext != null)
            {
                oldContext.Changed -= OnEditContextChanged;
            }
            if (newContext != null)
            {
                newContext.Changed += OnEditContextChanged;
            }

            _ActiveEditContext = newContext;
        }

        /// <summary>
        /// Off the dispatcher thread, the method queues itself and exits. The queued call reads
        /// HasChanges again when it runs, so it shows the state at that time and not when the event
        /// fired.
        /// </summary>
        private void OnEditContextChanged()
        {
            if (_ActiveEditContext == null)
            {
                return;
            }

            if (_Dispatcher.CheckAccess())
            {
                // The icon appears while the context has changes and is cleared to null otherwise,
                // which hides the image in the bar.
                ChangesInDevice = _ActiveEditContext.HasChanges ? new BitmapImage(new Uri("pack://application:,,,/PrideRen.Ui;component/Resources/value is changed by user.ico")) : null;
                return;
            }

            _Dispatcher.BeginInvoke(new Action(() => OnEditContextChanged()));
        }

        public void UpdateCommunicationStatus(string status)
        {
            // Null or empty input leaves every property unchanged and raises nothing.
            if (string.IsNullOrEmpty(status))
            {
                return;
            }

            if (_Dispatcher.CheckAccess())
            {
                // This runs before the status field is updated, so the setter still compares
                // against the previous status. For example, going from connected to
                // "Disconnecting" collapses the indicator, because the field still holds the
                // Res_Connected text; a call that starts from standby leaves it as it is.
                if (status != "Connected")
                {
                    CommunicationInProgress = Visibility.Collapsed;
                }

                // For example, "NotConnected" is stored as "Disconnected", while the icon below is
                // still chosen from the raw "NotConnected", which gives Disconnected.ico. The
                // check for "Disconnected" then replaces the stored value with the
                // Res_Disconnected text.
                CommunicationStatus = (status == "NotConnected") ? "Disconnected" : status;
                CommStatusIcon = this.GetCommStatusIcon(status);
                // Each check compares the value stored so far, and each assignment raises a
                // property change. So a known key is first raised as the raw key and then as its
                // localized text. An unknown key such as "Foo" stays as raw text with the Standby
                // icon.
                if (this.CommunicationStatus.Equals("Connected"))
                {
                    CommunicationStatus = this._Resources.GetString("Res_Connected");
                }

                if (this.CommunicationStatus.Equals("Disconnected"))
                {
                    this.CommunicationStatus = this._Resources.GetString("Res_Disconnected");
                }

                if (this.CommunicationStatus.Equals("Aborted"))
                {
                    this.CommunicationStatus = this._Resources.GetString("Res_Aborted");
                }

                if (this.CommunicationStatus.Equals("Disturbed"))
                {
                    this.CommunicationStatus = this._Resources.GetString("Res_Disturbed");
                }

                if (this.CommunicationStatus.Equals("InvalidDevice"))
                {
                    this.CommunicationStatus = this._Resources.GetString("Res_InvalidDevice");
                }

                if (this.CommunicationStatus.Equals("NotConnected"))
                {
                    this.CommunicationStatus = this._Resources.GetString("Res_NotConnected");
                }

                if (this.CommunicationStatus.Equals("Standby"))
                {
                    this.CommunicationStatus = this._Resources.GetString("Res_Standby");
                }

                if (this.CommunicationStatus.Equals("Connecting"))
                {
                    this.CommunicationStatus = this._Resources.GetString("Res_Connecting");
                }

                if (this.CommunicationStatus.Equals("Disconnecting"))
                {
                    this.CommunicationStatus = this._Resources.GetString("Res_Disconnecting");
                }

                if (this.CommunicationStatus.Equals("Checking"))
                {
                    this.CommunicationStatus = this._Resources.GetString("Res_Checking");
                }
            }
            else
            {
                 _Dispatcher.BeginInvoke(new Action(() => this.UpdateCommunicationStatus(status)));
            }
        }

        /// <summary>
        /// Off the dispatcher thread, the call is queued with the same state and returns.
        /// </summary>
        public void UpdateDtmDatasetState(string state)
        {
            if (_Dispatcher.CheckAccess())
            {
                // Any state other than DtmDataState.AllDataLoaded shows the dataset-differs icon;
                // when all data is loaded, the icon is cleared to null.
                this.InstanceDataSetState = (state != DtmDataState.AllDataLoaded) ? new BitmapImage(new Uri("pack://application:,,,/PrideRen.Ui;component/Resources/DataSetUnequalDevice.ico")) : null;
                this.DtmDataSetTooltip = this.GetDtmDatasetString(state);
            }
            else
            {
                this._Dispatcher.BeginInvoke(new Action(() => this.UpdateDtmDatasetState(state)));
            }
        }

        /// <summary>
        /// Updates the Data source status of the DTM UI application.
        /// </summary>
        /// <param name="datasourceState">Data source state </param>
        public void UpdateDataSourceState(string datasourceState)
        {
            // Null or empty input is ignored, so both the data-source text and icon keep their
            // previous values.
            if (string.IsNullOrEmpty(datasourceState))
            {
                return;
            }

            if (_Dispatcher.CheckAccess())
            {
                // The raw value is stored first and replaced only for the four known keys. An
                // unknown value such as "Other" stays visible as raw text, and DatasourceState
                // keeps its previous icon.
                this.DataSourceStatus = datasourceState;

                if (datasourceState.Equals("Dataset"))
                {
                    this.DatasourceState = (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/database.ico")));
                    this.DataSourceStatus = this._Resources.GetString("Res_DataSet");
                }
                else if (datasourceState.Equals("Datasetlocked"))
                {
                    this.DatasourceState = (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/Locked.ico")));
                    // The lock icon is used in both cases; only the text depends on whether the
                    // DTM is in connectedOK at the moment of the call.
                    this.DataSourceStatus = (this._DtmInfo.StateMachine == DTMState.connectedOK) ? this._Resources.GetString("Res_Devicesetlocked") : this._Resources.GetString("Res_Datasetlocked");
                }
                else if (datasourceState.Equals("Device"))
                {
                    this.DatasourceState = (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/device.ico")));
                    this.DataSourceStatus = this._Resources.GetString("Res_Device");
                }
                else if (datasourceState.Equals("Datasetunlocked"))
                {
                    // An unlocked dataset shows the same icon and text as "Device" when connected
                    // and as "Dataset" otherwise, based on StateMachine at the moment of the call.
                    this.DatasourceState = (this._DtmInfo.StateMachine == DTMState.connectedOK) ? new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/device.ico")) : new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/database.ico"));
                    this.DataSourceStatus = (this._DtmInfo.StateMachine == DTMState.connectedOK) ? this._Resources.GetString("Res_Device") : this._Resources.GetString("Res_DataSet");
                }
            }
            else
            {
                this._Dispatcher.BeginInvoke(new Action(() => this.UpdateDataSourceState(datasourceState)));
            }
        }

        /// <summary>
        /// Health codes 0 to 5 each pick an icon and a tooltip. Code 0 and the default case share
        /// the passive icon but have different tooltips, so -1 or 6 shows Res_NotSupported.
        /// </summary>
        public void UpdateDeviceStatus(int status)
        {
            if (_Dispatcher.CheckAccess())
            {
                switch (status)
                {
                    case 0:
                        this.DeviceHealth = (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/device diagnosis passiv.ico")));
                        this.DeviceHealthTooltip = this._Resources.GetString("Res_Intermediate");
                        break;
                    case 1:
                        this.DeviceHealth = (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/device failure.ico")));
                        this.DeviceHealthTooltip = this._Resources.GetString("Res_Failure");
                        break;
                    case 2:
                        this.DeviceHealth = (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/device under test.ico")));
                        this.DeviceHealthTooltip = this._Resources.GetString("Res_FunctionCheck");
                        break;
                    case 3:
                        this.DeviceHealth = (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/device off specification.ico")));
                        this.DeviceHealthTooltip = this._Resources.GetString("Res_OutofSpecification");
                        break;
                    case 4:
                        this.DeviceHealth = (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/device maintenance required.ico")));
                        this.DeviceHealthTooltip = this._Resources.GetString("Res_MaintenanceRequired");
                        break;
                    case 5:
                        this.DeviceHealth = (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/device ok.ico")));
                        this.DeviceHealthTooltip = this._Resources.GetString("Res_Good");
                        break;
                    default:
                        this.DeviceHealth = (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/device diagnosis passiv.ico")));
                        this.DeviceHealthTooltip = this._Resources.GetString("Res_NotSupported");
                        break;
                }
            }
            else
            {
                 _Dispatcher.BeginInvoke(new Action(() => this.UpdateDeviceStatus(status)));
            }
        }

        /// <summary>
        /// Chooses the icon from the raw status key, before any renaming. InvalidDevice and Aborted
        /// share the disturbed icon, and Checking and Connecting share one icon. Keys without a
        /// case, such as "Disconnected" or "Disturbed", get the Standby icon.
        /// </summary>
        private ImageSource GetCommStatusIcon(string status)
        {
            switch (status)
            {
                case CommunicationStatusConst.Connected:
                    return (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/Connected.ico")));

                case CommunicationStatusConst.NotConnected:
                    return (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/Disconnected.ico")));

                case CommunicationStatusConst.InvalidDevice:
                    return (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/DisconnectedDisturbed.ico")));

                case CommunicationStatusConst.Aborted:
                    return (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/DisconnectedDisturbed.ico")));

                case CommunicationStatusConst.Checking:
                    return (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/Connecting.ico")));

                case CommunicationStatusConst.Connecting:
                    return (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/Connecting.ico")));

                case CommunicationStatusConst.Disconnecting:
                    return (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/Disconnecting.ico")));

                case CommunicationStatusConst.Standby:
                    return (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/Standby.ico")));

                default:
                    return (new BitmapImage(new Uri(@"pack://application:,,,/PrideRen.Ui;component/Resources/Standby.ico")));
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Any state without a case, including null, gets the
        /// same Res_InitialData text as "default".
        /// </summary>
        private string GetDtmDatasetString(string state)
        {
            switch (state)
            {
                case "default":
                    return (_Resources.GetString("Res_InitialData"));

                case "validModified":
                    return (_Resources.GetString("Res_ValidModified"));

                case "invalidModified":
                    return (_Resources.GetString("Res_InvalidModified"));

                case "allDataLoaded":
                    return (_Resources.GetString("Res_AllDataLoaded"));

                case "zombie":
                    return (_Resources.GetString("Res_Zombie"));

                default:
                    return (_Resources.GetString("Res_InitialData"));
            }
        }

        /** Converts a string (that might be returned by a
          DTM implementation) to a resource. Caution:
          the character ':' is not supported in resource items, so
          only the roles are changed. */
        private string GetUserLevel(string value)
        {
            // Case-sensitive: "operator" maps to Res_Operator, but "Operator" or any other unknown
            // value falls to the default and shows the administrator text.
            switch (value)
            {
                case "planningEngineer":
                    return (this._Resources.GetString("Res_PlanningEngineer"));

                case "operator":
                    return (this._Resources.GetString("Res_Operator"));

                case "observer":
                    return (this._Resources.GetString("Res_Observer"));

                case "maintenance":
                    return (this._Resources.GetString("Res_Maintenance"));

                case "Administrator":
                    return (this._Resources.GetString("Res_Administrator"));

                default:
                    return (this._Resources.GetString("Res_Administrator"));
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Detaches from the manager and the active context, then clears the icon properties. Each
        /// cleared property raises a change, so bound images go blank. After this, the Update
        /// methods must not be called, because _Dispatcher is null.
        /// </summary>
        private void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                //dispose kind of resources
                if (_EditContextManager != null)
                {
                    _EditContextManager.ActiveEditContextChanged -= ActiveEditContextChanged;
                    _EditContextManager = null;
                }
                if (_ActiveEditContext != null)
                {
                    _ActiveEditContext.Changed -= OnEditContextChanged;
                    _ActiveEditContext = null;
                }

                CommStatusIcon = null;
                ChangesInDevice = null;
                DirectMode = null;
                DeviceHealth = null;
                InstanceDataSetState = null;
                DatasourceState = null;
                _DtmInfo = null;
                _Dispatcher = null;
            }
        }
    }
}
