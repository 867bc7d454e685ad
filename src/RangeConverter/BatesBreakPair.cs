namespace RangeConverter
{
/// <summary>
/// A page Bates number paired with a document break flag
/// </summary>
public struct BatesBreakPair
{
    #region Public Fields
    public string PageBates;
    /// <summary>
    /// A flag that travels with each page number. Only PageBates is written to the output.
    /// </summary>
    public bool DocBreak;
    #endregion
}
}
