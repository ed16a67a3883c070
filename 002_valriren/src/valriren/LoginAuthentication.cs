/*
 * Supplies Cognito developer-authenticated credentials by asking LoginitoAPI for an OpenID token
 * and turning its reply into a DeveloperAuthenticationState for the waiting callback.
 */
using System;
using UnityEngine;

using Amazon.CognitoIdentity;
using ZenneRex.Cloud.AWS;
using Loginito;

namespace valriren
{
    public class LoginAuthentication : DeveloperAuthentication
    {

        public LoginAuthentication()
        {
        }

        public void Authenticate(System.Action<DeveloperAuthenticationState> callback)
        {
            _getAWSCognitoOpenIdToken(callback);
        }

        private void _getAWSCognitoOpenIdToken(System.Action<DeveloperAuthenticationState> callback)
        {
            // The token duration is fixed here at 3600.
            var getTokenRequest = new GetAWSCognitoOpenIdTokenRequest
            {
                TokenDuration = 3600
            };

            // Each outcome calls the callback with one state. Success fills IdentityState with the
            // returned identity id and token, and failure fills Error with an
            // InvalidOperationException that carries the error message.
            LoginitoAPI.GetAWSCognitoOpenIdToken(getTokenRequest,
                response =>
                {
                    var state = new DeveloperAuthenticationState
                    {
                        IdentityState = new CognitoAWSCredentials.IdentityState(response.IdentityId, null, response.Token, false)
                    };
                    callback(state);
                },
                error =>
                {
                    var state = new DeveloperAuthenticationState
                    {
                        Error = new System.InvalidOperationException(error.Message)
                    };
                    callback(state);
                });
        }
    }
}
