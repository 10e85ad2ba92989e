namespace CyveVo.iMedDocument.SupportLibrary.Common.Settings
{
    /// <summary>
    /// A view of the document adapter; the view type ids in list metadata are compared with
    /// AdapterViewItemType.
    /// </summary>
    public class AdapterViewItem
    {
        public enum AdapterViewItemType
        {
            Favorites,
            Saved,
            BrowseView
        }
    }
}
