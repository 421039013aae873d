/*
 * Reports a problem when the APO verificator finds no MVA audio processing object on the default
 * capture device.
 */
namespace MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors
{
    public class ApoProblemDetector : ProblemDetectorBase
    {
        private readonly IApoVerificator _apoVerificator;

        public ApoProblemDetector(IApoVerificator apoVerificator)
        {
            _apoVerificator = apoVerificator;
        }

        public override string Name => "Intel MVA APO on the default capture device";

        /// <summary>
        /// The APO is set on the endpoint by the audio driver's installation.
        /// </summary>
        public override bool CanResolveProblem => false;

        /// <summary>
        /// GetErrors must only run when this returns false. Otherwise it would pass null to
        /// IsMvaApoSet and read FriendlyName from null.
        /// </summary>
        public override bool ShouldBeOmmited(ProblemDetectionContext context) => context.DefaultCaptureDevice == null;

        public override string[] GetErrors(ProblemDetectionContext context) =>
            _apoVerificator.IsMvaApoSet(context.DefaultCaptureDevice)
                ? new string[0]
                : new[] { $"Intel MVA APO is not set on the default capture device {context.DefaultCaptureDevice.FriendlyName}" };
    }
}
