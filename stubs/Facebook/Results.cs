// Sign-in service stand-in: the result types that the Facebook SDK's callbacks receive.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    /// <summary>
    /// In the SDK, ILoginResult also carries the AccessToken and the other result interfaces have
    /// fields of their own, while here all of them have only IResult's.
    /// </summary>
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }
    public interface IAppLinkResult : IResult { }
    public interface IAppInviteResult : IResult { }

    class StandInResult : ILoginResult, IGraphResult, IAppRequestResult, IAppLinkResult, IAppInviteResult
    {
        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }

        public StandInResult(string raw, string error)
        {
            RawResult = raw;
            Error = error;
            ResultDictionary = Facebook.MiniJSON.Json.Deserialize(raw) as Dictionary<string, object> ?? new Dictionary<string, object>();
            Cancelled = ResultDictionary.ContainsKey("cancelled");
        }
    }
}
