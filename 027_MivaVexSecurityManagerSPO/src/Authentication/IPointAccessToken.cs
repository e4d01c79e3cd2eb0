/*
 * Describes an issued access token: its type, the token string and when it expires.
 */
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using System;

namespace MivaVex.SecurityManager.SPO.Authentication
{
    public interface IPointAccessToken
    {
        string AccessTokenType { get; }

        string AccessToken { get; }

        DateTimeOffset ExpiresOn { get; }
    }
}
