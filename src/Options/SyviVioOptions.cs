/*
 * Holds the library settings and checks them as an IValidatableObject. Validate yields one result
 * per broken rule, so every problem is reported together instead of stopping at the first.
 */
using System.ComponentModel.DataAnnotations;
namespace SyviVio.Optimizely.Options
{
    public class SyviVioOptions : IValidatableObject
    {
        /// <summary>
        /// The keys have no default, so missing or blank values fail validation.
        /// </summary>
        public string AccessKey { get; init; }
        public string SecretKey { get; init; }


        /// <summary>
        /// The trailing slash matters when this is used as a base address: relative request paths
        /// are appended after "api-v1/" instead of replacing that segment.
        /// </summary>
        public string Endpoint { get; init; } = "https://bildbank.se/api-v1/";
        public TimeSpan CacheDuration { get; init; } = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Must be one of the three variants listed in Validate, matched case-sensitively.
        /// </summary>
        public string DownloadVariant { get; init; } = "original";
        public int DownloadQueueSize { get; init; } = 10000;


        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (string.IsNullOrWhiteSpace(AccessKey))
                yield return new ValidationResult("AccessKey is required", [nameof(AccessKey)]);
            if (string.IsNullOrWhiteSpace(SecretKey))
                yield return new ValidationResult("SecretKey is required", [nameof(SecretKey)]);
            if (string.IsNullOrWhiteSpace(Endpoint))
                yield return new ValidationResult("Endpoint is required", [nameof(Endpoint)]);
            // Zero or negative durations are rejected; the five-minute default passes.
            if (CacheDuration <= TimeSpan.Zero)
                yield return new ValidationResult("CacheDuration must be greater than zero", [nameof(CacheDuration)]);
            if (DownloadQueueSize <= 0)
                yield return new ValidationResult("DownloadQueueSize must be greater than zero", [nameof(DownloadQueueSize)]);

            string[] allowedVariants = ["original", "highres", "lowres"];
            // The ordinal comparison is case-sensitive, so "Original" fails while "original"
            // passes.
            if (!allowedVariants.Contains(DownloadVariant, StringComparer.Ordinal))
                yield return new ValidationResult("ImageQuality must be one of " + string.Join(", ", allowedVariants), [nameof(DownloadVariant)]);
        }
    }
}
