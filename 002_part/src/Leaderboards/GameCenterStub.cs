using System;
using System.Text;

namespace Leaderboards
{
    /// <summary>
    /// The game's own Game Center for builds without the device's Game Center: two stub players,
    /// chosen by StubPlayerIndex, signed in when the player asks.
    /// </summary>
    public class GameCenterStub : IGameCenter
    {
        private static readonly string[] StubPlayerIds = { "G:1000000001", "G:1000000002" };
        private static readonly string[] StubPlayerAliases = { "StubPlayer1", "StubPlayer2" };

        private bool isAuthenticated;

        public int StubPlayerIndex { get; set; }

        public override bool IsAuthenticated
        {
            get { return isAuthenticated; }
        }

        public override string LocalPlayerId
        {
            get { return isAuthenticated ? StubPlayerIds[StubPlayerIndex] : null; }
        }

        public override string LocalPlayerAlias
        {
            get { return isAuthenticated ? StubPlayerAliases[StubPlayerIndex] : null; }
        }

        public override void Authenticate(Action<bool> callback)
        {
            isAuthenticated = true;
            callback(true);
        }

        public override void Logout()
        {
            isAuthenticated = false;
        }

        /// <summary>
        /// A signature of the player id and time, which only a signed-in player gets.
        /// </summary>
        public override void GenerateIdentityVerificationSignature()
        {
            if (!isAuthenticated)
            {
                RaiseIdentityVerificationSignatureGenerated(false, null, null, null, 0);
                return;
            }
            var timestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var salt = Convert.ToBase64String(BitConverter.GetBytes(timestamp));
            var signature = Convert.ToBase64String(Encoding.UTF8.GetBytes(LocalPlayerId + timestamp));
            RaiseIdentityVerificationSignatureGenerated(true, "stub://gamecenter/public-key", signature, salt, timestamp);
        }
    }
}
