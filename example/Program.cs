// The short example that does the host's part: an FDT frame and its DTM framework create the device UI,
// hand it its input and show it.
using System;
using System.IO;
using System.Windows;
using uDTM.Common;
using uDTM.Core2;
using uDTM.DataTypes;
using uDTMBase.Common;
using uFdiDtm.Common;
using uFdiDtm.Common.Utility;
using uFdiDtm.DataContracts;
using uFdiDtm.DataContracts.PackageInstanceManagement;

namespace PrideRen.Ui.Example
{
    internal static class Program
    {
        /// <summary>
        /// The first argument, if any, is the DTM's language as an LCID.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            var dtmInfo = new DtmInfo
            {
                LanguageID = args.Length > 0 ? uint.Parse(args[0]) : 1033,
                Name = "PrideRen Example DTM",
                VendorName = "PrideRen",
                Version = "1.0.0",
                Date = new DateTime(2026, 12, 1),
                Descriptor = "Example device UI",
                AppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PrideRen.Ui"),
                StateMachine = DTMState.configuredOK,
                DtmDataState = "validModified",
                UserInfo = new UserInfo { FDTUserInformation = new FDTUserInformation { UserLevel = UserLevel.maintenance } }
            };
            var packageInfo = new PackageInfo
            {
                CatalogItem = new CatalogItem { PackageId = "PrideRen.Example", ManufacturerName = "PrideRen", Version = "1.0.0", DeviceName = "Example device" },
                InstanceInfo = new PackageInstanceInfo { LicenseType = eLicenseType.Trial }
            };
            new Application().Run(new MainWindow(dtmInfo, packageInfo, new ConsoleLogger(), new Connector(packageInfo)));
        }
    }

    internal class ConsoleLogger : ILogger
    {
        public void Info(string message)
        {
            Console.WriteLine("INFO  " + message);
        }

        public void Error(string message)
        {
            Console.WriteLine("ERROR " + message);
        }

        public void Exception(string message, Exception exception)
        {
            Console.WriteLine("ERROR " + message + Environment.NewLine + exception);
        }
    }

    /// <summary>
    /// Gives the package info as the framework hands it to a view.
    /// </summary>
    internal class Connector : IUDtmUIConnector2
    {
        private readonly string _PackageInstanceInfo;

        public Connector(PackageInfo packageInfo)
        {
            _PackageInstanceInfo = DataContractSerializer<PackageInfo>.Serialize(packageInfo);
        }

        public string GetPackageInstanceInfo()
        {
            return _PackageInstanceInfo;
        }
    }
}
