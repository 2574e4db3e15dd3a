/*
 * Declares string constants for communication statuses and device health states. GetCommStatusIcon
 * in the status bar view model switches on the CommunicationStatusConst values. They match the raw
 * keys UpdateCommunicationStatus compares against, so those strings and these constants must stay
 * the same.
 */
using System.Resources;
using System.Windows;
using System.Windows.Threading;
using uDTM.Common;
using uDTM.DataTypes;
using uFdiDtm.DeviceUI.Model;
using uFdiDtm.DeviceUI.ViewModel;

namespace PrideRen.Ui.ViewModel
{
    public class CommunicationStatusConst
    {
        public const string Connected = "Connected";
        public const string Disconnected = "Disconnected";
        public const string NotConnected = "NotConnected";
        public const string Disturbed = "Disturbed";
        public const string Standby = "Standby";
        public const string Aborted = "Aborted";
        public const string InvalidDevice = "InvalidDevice";
        public const string Connecting = "Connecting";
        public const string Checking = "Checking";
        public const string Disconnecting = "Disconnecting";
    }

    /// <summary>
    /// Health names in display form; several contain spaces, for example "Check function".
    /// </summary>
    public class DeviceHealthConst
    {
        public const string Failure = "Failure";
        public const string Checkfunction = "Check function";
        public const string Outofspecification = "Out of specification";
        public const string Maintenancerequired = "Maintenance required";
        public const string Diagnosisactive = "Diagnosis active";
        public const string Good = "Good";
    }
}
