/*
 * Base for the Game Center services: a subclass makes an identity signature and hands the result
 * to listeners through RaiseIdentityVerificationSignatureGenerated, which raises
 * IdentityVerificationSignatureGeneratedIos.
 */
namespace Leaderboards
{
    public abstract class IGameCenter : ILeaderboard
    {
        public delegate void IdentityVerificationSignatureGeneratedCallbackIos(bool success, string publicKeyUrl, string signatureBase64, string saltBase64, ulong timestamp);

        /// <summary>
        /// Starts with an empty delegate, so raising it with no subscriber never throws.
        /// </summary>
        public event IdentityVerificationSignatureGeneratedCallbackIos IdentityVerificationSignatureGeneratedIos = delegate { };

        /// <summary>
        /// Answers through IdentityVerificationSignatureGeneratedIos.
        /// </summary>
        public abstract void GenerateIdentityVerificationSignature();

        protected void RaiseIdentityVerificationSignatureGenerated(bool success, string publicKeyUrl, string signatureBase64, string saltBase64, ulong timestamp)
        {
            IdentityVerificationSignatureGeneratedIos(success, publicKeyUrl, signatureBase64, saltBase64, timestamp);
        }
    }
}
