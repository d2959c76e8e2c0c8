/*
 * Image content type for library pictures that reuses ImageData's blob handling, is hidden from
 * editors' create dialogs and is identified by a fixed GUID.
 */
using EPiServer.Core;
using EPiServer.DataAnnotations;

namespace SyviVio.Optimizely.Models
{
    [ContentType(DisplayName = "SyviVio Image", GUID = "79ba10c2-bee1-4ff1-8458-bfa5135efba4", Description = "", AvailableInEditMode = false, GroupName = "SyviVio")]
    public class SyviVioImage : ImageData
    {
    }
}
