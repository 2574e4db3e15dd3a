// Stands in for the DTM framework (uDTM, uDTMBase), which no registry serves: only what PrideRen.Ui uses.
using System;
using uDTM.DataTypes;

namespace uDTM.Common
{
    public interface ILogger
    {
        void Info(string message);
        void Error(string message);
        void Exception(string message, Exception exception);
    }
}

namespace uDTM.Core2
{
    /// <summary>
    /// Implemented by the host; gives the package instance info as DataContract XML.
    /// </summary>
    public interface IUDtmUIConnector2
    {
        string GetPackageInstanceInfo();
    }
}

namespace uDTM.DataTypes
{
    public enum DTMState
    {
        instantiated,
        configuredOK,
        parameterized,
        connecting,
        connectedOK,
        connectedNOK,
        disconnecting,
        disconnectedNOK,
        executed,
        zombie
    }

    public static class DtmDataState
    {
        public const string AllDataLoaded = "allDataLoaded";
    }
}

namespace uDTMBase.Common
{
    public enum UserLevel
    {
        observer,
        @operator,
        maintenance,
        planningEngineer,
        Administrator
    }

    public class FDTUserInformation
    {
        public UserLevel UserLevel { get; set; }
    }

    public class UserInfo
    {
        public FDTUserInformation FDTUserInformation { get; set; }
    }

    public class DtmInfo
    {
        /// <summary>
        /// The DTM's language as a Windows LCID.
        /// </summary>
        public uint LanguageID { get; set; }
        public string AppDataPath { get; set; }
        public string Name { get; set; }
        public string VendorName { get; set; }
        public string Version { get; set; }
        public DateTime Date { get; set; }
        public string Descriptor { get; set; }
        public DTMState StateMachine { get; set; }
        public string DtmDataState { get; set; }
        public UserInfo UserInfo { get; set; }
    }
}
