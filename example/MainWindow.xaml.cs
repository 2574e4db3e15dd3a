using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PrideRen.Ui.View;
using PrideRen.Ui.ViewModel;
using uDTM.Common;
using uDTM.Core2;
using uDTMBase.Common;
using uFdiDtm.Common;
using uFdiDtm.DeviceUI;
using uFdiDtm.DeviceUI.Model;
using uFdiDtm.DeviceUI.ViewModel.UIElements;

namespace PrideRen.Ui.Example
{
    /// <summary>
    /// Shows the device UI host: its header, one edited value, Apply and Revert, and the status bar.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly DeviceUiHostViewModel _ViewModel;
        private readonly DtmInfo _DtmInfo;
        private readonly ILogger _Log;
        private readonly IUDtmUIConnector2 _Connector;
        private EditContext _EditContext;

        public MainWindow(DtmInfo dtmInfo, PackageInfo packageInfo, ILogger log, IUDtmUIConnector2 connector)
        {
            _DtmInfo = dtmInfo;
            _Log = log;
            _Connector = connector;
            _ViewModel = new DeviceUiHostViewModel(new UiDmsHandler(), packageInfo, dtmInfo, Dispatcher, new List<EntryPoint>(), log);
            DataContext = _ViewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Opens the edit context as the framework does for a page: after the commands are bound,
        /// so that they hear it.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _EditContext = new EditContext(_ViewModel);
            // Changed comes from a worker thread after a commit or revert.
            _EditContext.Changed += () => Dispatcher.BeginInvoke(new Action(() => ValueBox.Text = Convert.ToString(_EditContext.GetValue("Value"))));
            _ViewModel.EditContextManager.ActiveEditContext = _EditContext;
        }

        private void OnValueChanged(object sender, TextChangedEventArgs e)
        {
            // The text shown again after Changed is no edit of its own.
            if (_EditContext != null && ValueBox.Text != Convert.ToString(_EditContext.GetValue("Value")))
            {
                _EditContext.SetValue("Value", ValueBox.Text);
            }
        }

        private void OnConnect(object sender, RoutedEventArgs e)
        {
            FdtStatusBarViewModel statusBar = _ViewModel.FdtStatusBarViewModel;
            statusBar.UpdateCommunicationStatus(CommunicationStatusConst.Connected);
            statusBar.UpdateDataSourceState("Device");
            statusBar.UpdateDeviceStatus(5);
        }

        private void OnAbout(object sender, RoutedEventArgs e)
        {
            var view = new AboutView(_Log, _DtmInfo, _Connector);
            view.Initialize();
            var window = new Window { Title = "About", Content = view, Owner = this, SizeToContent = SizeToContent.WidthAndHeight };
            view.Close += window.Close;
            window.Closed += (closed, args) => view.Dispose();
            window.Show();
        }

        protected override void OnClosed(EventArgs e)
        {
            _ViewModel.Dispose();
            base.OnClosed(e);
        }
    }
}
