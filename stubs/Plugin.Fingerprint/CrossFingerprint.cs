// Stand-in for the Plugin.Fingerprint package (not served here): only the members this app calls.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; } = new FingerprintImplementation();
    }

    /// <summary>
    /// The fingerprint reader. AuthenticateAsync waits until the phone answers with Answer.
    /// </summary>
    public class FingerprintImplementation : IFingerprint
    {
        private TaskCompletionSource<FingerprintAuthenticationResult> waiting;

        /// <summary>Whether the phone has a usable reader (the answer of IsAvailableAsync).</summary>
        public bool Available { get; set; } = true;

        /// <summary>The request waiting for a finger, null when none is.</summary>
        public AuthenticationRequestConfiguration Pending { get; private set; }

        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
        {
            return Task.FromResult(Available);
        }

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
        {
            if (authRequestConfig == null)
                throw new ArgumentNullException(nameof(authRequestConfig));
            if (!Available)
                return Task.FromResult(new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.NotAvailable, ErrorMessage = "Huella no disponible" });

            // A new request replaces one still waiting, which ends as cancelled.
            Complete(FingerprintAuthenticationResultStatus.Canceled, "Cancelado");
            var request = new TaskCompletionSource<FingerprintAuthenticationResult>();
            waiting = request;
            Pending = authRequestConfig;
            cancellationToken.Register(() =>
            {
                if (waiting == request)
                    Complete(FingerprintAuthenticationResultStatus.Canceled, "Cancelado");
            });
            return request.Task;
        }

        /// <summary>The phone's answer to the pending request: the finger was recognised or not.</summary>
        public void Answer(bool recognised)
        {
            if (waiting == null)
                throw new InvalidOperationException("No fingerprint request is waiting");
            if (recognised)
                Complete(FingerprintAuthenticationResultStatus.Succeeded, null);
            else
                Complete(FingerprintAuthenticationResultStatus.Failed, "Huella no reconocida");
        }

        private void Complete(FingerprintAuthenticationResultStatus status, string errorMessage)
        {
            var request = waiting;
            if (request == null)
                return;
            waiting = null;
            Pending = null;
            request.SetResult(new FingerprintAuthenticationResult { Status = status, ErrorMessage = errorMessage });
        }
    }
}
