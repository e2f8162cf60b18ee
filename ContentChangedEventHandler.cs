namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// What changed in a list; item is the added or removed item, or null.
    /// </summary>
    public delegate void ContentChangedEventHandler(object item, ContentOperation operation);

    public enum ContentOperation
    {
        AddItem = 0,
        ClearList,
        RemoveItem
    }
}
