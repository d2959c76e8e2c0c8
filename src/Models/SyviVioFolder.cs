/*
 * Folder content type for library albums, hidden from editors' create dialogs; its fixed GUID ties
 * stored folders to this class.
 */
using EPiServer.Core;
using EPiServer.DataAnnotations;

namespace SyviVio.Optimizely.Models
{
    [ContentType(DisplayName = "SyviVio Folder", GUID = "95debd55-dfa2-4de8-a0ce-ce87785ef60e", Description = "", AvailableInEditMode = false, GroupName= "SyviVio")]
    public class SyviVioFolder : ContentFolder
    {
    }
}
