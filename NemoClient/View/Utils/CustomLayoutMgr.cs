using System.Linq;
using log4net;
using NemoClient.ViewModel;
using NemoFramework.Service;
using WinXYSDK;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// Which video stream the call layout asks the SDK for: the normal layout, or one participant
    /// forced to the large tile.
    /// </summary>
    public class CustomLayoutMgr
    {
        private static ILog log = LogManager.GetLogger(typeof(CustomLayoutMgr).Name);

        /// <summary>
        /// The forced participant: -1 none, 0 the local camera, otherwise a participant id.
        /// </summary>
        public int mForceId = -1;

        /// <summary>
        /// Asks the SDK for the forced participant's stream, or (target 0) for the normal layout
        /// when nobody remote is forced.
        /// </summary>
        public void UpdateRequiredStream()
        {
            int target = mForceId > 0 ? mForceId : 0;
            log.Info("UpdateRequiredStream force target: " + target);
            NemoServiceFactory.getNemoService().setLayoutForceTarget(target);
        }

        /// <summary>
        /// A change of participants can change the streams on offer, so they are asked for again.
        /// </summary>
        public void OnRosterChanged(RosterInfoManaged rosterInfo)
        {
            UpdateRequiredStream();
        }

        /// <summary>
        /// Participant id of the main venue (the chairman) in the current layout; -1 when there is
        /// none.
        /// </summary>
        public int GetMainVenueRosterElemId()
        {
            string chairmanUri = DataManager.GetInstance().ChairmanUri;
            SDKLayoutInfoManaged venue = string.IsNullOrEmpty(chairmanUri) ? null
                : AppUIState.getIntance().LayoutInfo?.layoutInfos?.FirstOrDefault(item => item.remoteID == chairmanUri);
            return venue == null ? -1 : (int)venue.participantId;
        }
    }
}
