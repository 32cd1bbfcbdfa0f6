using NemoClient.View.Utils;
using NemoFramework.Module.RestAPI;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// The far end of a call: who is dialled or calling, and whether a meeting password is needed.
    /// </summary>
    public class DeviceInfo
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string Number { get; set; }
        public string PortrailUrl { get; set; }
        public EDeviceType Type { get; set; }
        public string Extension { get; set; }
        public bool NeedPassword { get; set; }

        public DeviceInfo(string id, string displayName, string number, string portrailUrl, EDeviceType type, string extension, bool needPassword)
        {
            Id = id;
            DisplayName = displayName;
            Number = number;
            PortrailUrl = portrailUrl;
            Type = type;
            Extension = extension;
            NeedPassword = needPassword;
        }

        /// <summary>
        /// Takes the number type text of a number lookup ("NEMO", "CONFERENCE", ...).
        /// </summary>
        public DeviceInfo(string id, string displayName, string number, string portrailUrl, string numberType, string extension, bool needPassword)
            : this(id, displayName, number, portrailUrl, EDeviceType.EDTUnknown, extension, needPassword)
        {
            string num = number;
            EDeviceType type = EDeviceType.EDTUnknown;
            AppUtils.analysisDeviceType(new CallUrlInfoResponse { numberType = numberType }, ref num, ref type);
            Type = type;
        }

        public DeviceInfo Clone()
        {
            return (DeviceInfo)MemberwiseClone();
        }
    }
}
