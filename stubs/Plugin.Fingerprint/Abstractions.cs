// Stand-in for the Plugin.Fingerprint package (not served here): only the members this app calls.
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Fingerprint.Abstractions
{
    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
    }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }
        public string Reason { get; }
        public bool AllowAlternativeAuthentication { get; set; }
        public string CancelTitle { get; set; }
    }

    public enum FingerprintAuthenticationResultStatus
    {
        Unknown,
        Succeeded,
        Failed,
        Canceled,
        NotAvailable,
        UserFallback,
        FallbackNotAvailable,
        TooManyAttempts
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated { get { return Status == FingerprintAuthenticationResultStatus.Succeeded; } }
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public string ErrorMessage { get; set; }
    }
}
