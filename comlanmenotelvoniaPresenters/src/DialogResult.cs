namespace com.lanmeno.telvonia.Presenters
{
    /// <summary>
    /// Answer of a Yes/No/Cancel dialog shown by a view.
    /// </summary>
    public enum DialogResult
    {
        Yes,
        No,
        Cancel
    }
}
