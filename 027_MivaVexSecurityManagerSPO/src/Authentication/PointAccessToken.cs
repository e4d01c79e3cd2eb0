/*
 * Plain token holder; its setters are internal, so only this assembly can fill it in.
 */
using System;

namespace MivaVex.SecurityManager.SPO.Authentication
{
    class PointAccessToken : IPointAccessToken
    {
        public string AccessTokenType { get; internal set; }
        public string AccessToken { get; internal set; }
        public DateTimeOffset ExpiresOn { get; internal set; }
    }
}
