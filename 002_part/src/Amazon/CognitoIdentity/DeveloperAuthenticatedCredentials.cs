/*
 * Finds the player's Cognito identity from the stored logins plus, when a Game Center player id is
 * set, that id under the developer provider's name; the base class's GetIdentityId calls
 * RefreshIdentity when no id is cached.
 */
using System.Collections.Generic;

namespace Amazon.CognitoIdentity
{
    /// <summary>
    /// Credentials whose identity the developer's backend finds for the Game Center player, with the
    /// other logins (Facebook).
    /// </summary>
    public class DeveloperAuthenticatedCredentials : MyCognitoAWSCredentials
    {
        private readonly string developerProviderName;

        public DeveloperAuthenticatedCredentials(string identityPoolId, RegionEndpoint region, string developerProviderName, string developerProviderBackendUrl)
            : base(identityPoolId, region)
        {
            this.developerProviderName = developerProviderName;
        }

        public string GameCenterPlayerId { get; set; }

        protected override string RefreshIdentity()
        {
            // A copy, so adding the Game Center id leaves the stored logins unchanged.
            var logins = CloneLogins;
            // Without a player id, only the other logins are sent.
            if (!string.IsNullOrEmpty(GameCenterPlayerId))
            {
                logins[developerProviderName] = GameCenterPlayerId;
            }
            return Servers.CognitoService.GetId(IdentityPoolId, logins);
        }
    }
}
