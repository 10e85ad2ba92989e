using System;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    /// <summary>
    /// A provider found by a provider search.
    /// </summary>
    public interface IProviderItem
    {
        String Id { get; set; }
        Boolean AllowESign { get; set; }
        String DictationId { get; set; }
        String SearchName { get; set; }
        String DisplayName { get; set; }
        String MetadataString { get; set; }
        String ExternalId { get; set; }
    }
}
