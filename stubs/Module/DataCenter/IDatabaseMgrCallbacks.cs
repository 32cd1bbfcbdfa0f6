// Stands in for the maker's meeting SDK.
using System.Collections.Generic;
using NemoFramework.Service.Types;

namespace NemoFramework.Module.DataCenter
{
    public interface IDatabaseMgrCallbacks
    {
        void onDBGetLoginUserListResult(List<DBLoginUserInfo> userList);
        void onDBGetLoginUserResult(DBLoginUserInfo userInfo);
        void onDBGetCallRecordInfoListResult(List<DBCallRecordInfo> callRecordList);
        void onDBScheduleInfoListResult(List<DBScheduleInfo> scheduleInfoList);
    }
}
