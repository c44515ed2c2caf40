// Stand-in for the game server's client SDK (GameSparks): the requests the game sends; GS answers them from the reply files.
using System;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json.Linq;

namespace GameSparks.Api.Requests
{
    public abstract class GSRequest
    {
        internal readonly JObject attributes = new JObject();

        internal void Answer<T>(string eventKey, Action<T> callback) where T : GSTypedResponse, new()
        {
            GS.Send(GetType().Name, eventKey, attributes, reply => callback(new T { BaseData = new GSData(reply) }));
        }
    }

    public class LogEventRequest : GSRequest
    {
        private string eventKey;

        public LogEventRequest SetEventKey(string eventKey)
        {
            this.eventKey = eventKey;
            return this;
        }

        public LogEventRequest SetEventAttribute(string name, string value)
        {
            attributes[name] = value;
            return this;
        }

        public LogEventRequest SetEventAttribute(string name, long value)
        {
            attributes[name] = value;
            return this;
        }

        public void Send(Action<LogEventResponse> callback) { Answer(eventKey, callback); }
    }

    public class AccountDetailsRequest : GSRequest
    {
        public void Send(Action<AccountDetailsResponse> callback) { Answer(null, callback); }
    }

    public class DeviceAuthenticationRequest : GSRequest
    {
        public void Send(Action<AuthenticationResponse> callback) { Answer(null, callback); }
    }

    public class FacebookConnectRequest : GSRequest
    {
        public FacebookConnectRequest SetAccessToken(string accessToken)
        {
            attributes["accessToken"] = accessToken;
            return this;
        }

        public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool doNotLink)
        {
            attributes["doNotLinkToCurrentPlayer"] = doNotLink;
            return this;
        }

        public FacebookConnectRequest SetSwitchIfPossible(bool switchIfPossible)
        {
            attributes["switchIfPossible"] = switchIfPossible;
            return this;
        }

        public void Send(Action<AuthenticationResponse> callback) { Answer(null, callback); }
    }

    public class ChangeUserDetailsRequest : GSRequest
    {
        public ChangeUserDetailsRequest SetDisplayName(string displayName)
        {
            attributes["displayName"] = displayName;
            return this;
        }

        public void Send(Action<ChangeUserDetailsResponse> callback) { Answer(null, callback); }
    }

    public class GooglePlayBuyGoodsRequest : GSRequest
    {
        public GooglePlayBuyGoodsRequest SetSignature(string signature)
        {
            attributes["signature"] = signature;
            return this;
        }

        public GooglePlayBuyGoodsRequest SetSignedData(string signedData)
        {
            attributes["signedData"] = signedData;
            return this;
        }

        public void Send(Action<BuyVirtualGoodResponse> callback) { Answer(null, callback); }
    }
}
