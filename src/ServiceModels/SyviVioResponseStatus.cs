/*
 * Service responses report exactly one of two outcomes: success or error.
 */
namespace SyviVio.Optimizely.ServiceModels
{
    public enum SyviVioResponseStatus
    {
        Success,
        Error
    }
}
