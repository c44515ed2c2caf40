// Stand-in for the game server's client SDK (GameSparks): replies; BaseData is the whole reply body, an "error" object makes it an error reply.
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class GSTypedResponse
    {
        public GSData BaseData { get; internal set; }
        public GSData Errors { get { return BaseData.GetGSData("error"); } }
        public bool HasErrors { get { return Errors != null; } }
        public GSData ScriptData { get { return BaseData.GetGSData("scriptData"); } }
    }

    public class LogEventResponse : GSTypedResponse { }

    public class AuthenticationResponse : GSTypedResponse { }

    public class ChangeUserDetailsResponse : GSTypedResponse { }

    public class AccountDetailsResponse : GSTypedResponse
    {
        public long? Currency1 { get { return BaseData.GetLong("currency1"); } }
        public long? Currency2 { get { return BaseData.GetLong("currency2"); } }
        public string DisplayName { get { return BaseData.GetString("displayName"); } }
    }

    public class BuyVirtualGoodResponse : GSTypedResponse
    {
        public List<GSData> BoughtItems { get { return BaseData.GetGSDataList("boughtItems"); } }
    }
}
