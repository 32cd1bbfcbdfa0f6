/*
 * Holds one call-history entry: a copy of the peer device, the call time in ticks, a category and
 * two images picked by device type. An entry comes either from a live device, stamped with the
 * current local time, or from a stored DBCallRecordInfo. convertToCallRecordInfo turns an entry
 * back into that stored form. getDeviceType and deviceTypeToInt32 supply the integer type mapping
 * for both directions, and ShowTime renders the stored ticks for display.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using NemoFramework.Service.Types;
using NemoFramework.Service;
using Microsoft.Win32;

namespace NemoClient.ViewModel
{
    class CallRecord
    {
        /// <summary>
        /// Values kept in category; the single-argument device constructor sets CALLING.
        /// </summary>
        public const int    CALLING = 0;
        public const int    CALLED  = 1;

        private DeviceInfo   peer;
        private long         date;
        private int          category;
        private BitmapImage frameImage;

        private BitmapImage image;

        public CallRecord(DeviceInfo device, int category)
        {
            peer            = device.Clone();
            // Local time in ticks. ShowTime rebuilds it with new DateTime(ticks) and compares it
            // with local now.
            date            = DateTime.Now.Ticks;
            this.category   = category;
            // Only Nemo devices get the contact image. For every other type image stays null and
            // only the frame image is set.
            if (device.Type == EDeviceType.EDTNemo)
            {
                frameImage = (BitmapImage)Application.Current.FindResource("imageNemoBG");
                image = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
            }
            else
            {
                frameImage = (BitmapImage)Application.Current.FindResource("imageDefaulConference");
            }
        }

        public CallRecord(DeviceInfo device)
        {
            peer = device.Clone();
            date = DateTime.Now.Ticks;
            category = CALLING;
            if (device.Type == EDeviceType.EDTNemo)
            {
                frameImage = (BitmapImage)Application.Current.FindResource("imageNemoBG");
                image = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
            }
            else
            {
                frameImage = (BitmapImage)Application.Current.FindResource("imageDefaulConference");
            }
        }

        public CallRecord(DBCallRecordInfo info)
        {
            // Trim is called on each string field, so the stored id, display name, number and
            // portrait URL must be non-null. The stored integer type goes through getDeviceType,
            // so an unrecognized value becomes EDTUnknown.
            peer = new DeviceInfo(info.id.Trim(), info.displayName.Trim(), info.dialNumber.Trim(), info.portrailUrl.Trim(), 
                getDeviceType(info.type), string.Empty, info.needPassword);
            date = info.date;
            category = info.category;
            if (peer.Type == EDeviceType.EDTNemo)
            {
                frameImage = (BitmapImage)Application.Current.FindResource("imageNemoBG");
                image = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
            }
            else
            {
                frameImage = (BitmapImage)Application.Current.FindResource("imageDefaulConference");
            }
        }

        public DBCallRecordInfo convertToCallRecordInfo()
        {
            DBCallRecordInfo info = new DBCallRecordInfo();
            info.displayName    = peer.DisplayName;
            info.dialNumber     = peer.Number;
            info.portrailUrl    = peer.PortrailUrl;
            info.type           = deviceTypeToInt32(peer.Type);
            info.needPassword   = peer.NeedPassword;
            info.date           = date;
            info.category = category;
            // Only these two types get an id, built from the number: number 12345 gives
            // "12345@CONFNO". For other types id keeps whatever DBCallRecordInfo's constructor
            // gave it, and the id read in by the third constructor is not written back.
            if (peer.Type == EDeviceType.EDTCloudMeetingRoom || peer.Type == EDeviceType.EDTNemo)
            {
                info.id         = peer.Number + "@CONFNO";
            }
            return info;
        }

        public DeviceInfo Peer
        {
            get { return peer; }
            set { peer = value; }
        }

        public string ShowTime
        {
            get
            {
                string show;
                DateTime  currentTime = new DateTime(DateTime.Now.Ticks);
                DateTime timeFromCall = new DateTime(this.date);
                // Chooses a format by distance from now. A call from an earlier year shows the
                // full date and time, one from another day of the current year shows month, day
                // and time, and one from today shows only hours and minutes.
                if (currentTime.Year > timeFromCall.Year)
                {
                    show = String.Format("{0:yyyy-MM-dd HH:mm}", timeFromCall);
                }
                else if (currentTime.Month > timeFromCall.Month ||
                    (timeFromCall.Day != currentTime.Day ))
                {
                    show = String.Format("{0:MM-dd HH:mm}", timeFromCall);
                }
                else
                {
                    show = String.Format("{0:HH:mm}", timeFromCall);
                }
                return show;
            }
            set{}
        }

        public long Date
        {
            get { return date; }
            set { date = value; }
        }

        public int Category
        {
            get { return category; }
            set { category = value; }
        }

        public BitmapImage Image
        {
            get { return image; }
            set { image = value; }
        }

        public BitmapImage FrameImage
        {
            get { return frameImage; }
            set { frameImage = value; }
        }

        private EDeviceType getDeviceType(int type)
        {
            switch (type)
            {
                case 0:
                    return EDeviceType.EDTCloudMeetingRoom;
                case 1:
                    return EDeviceType.EDTNemo;
                default:
                    return EDeviceType.EDTUnknown;
            }
        }

        /// <summary>
        /// Inverse of getDeviceType for the two known types. Every other type is stored as -1,
        /// which getDeviceType reads back as EDTUnknown.
        /// </summary>
        private int deviceTypeToInt32(EDeviceType type)
        {
            switch (type)
            {
                case EDeviceType.EDTCloudMeetingRoom:
                    return 0;
                case EDeviceType.EDTNemo:
                    return 1;
                default:
                    return -1;
            }
        }
    }
}
