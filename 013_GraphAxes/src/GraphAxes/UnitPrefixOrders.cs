namespace GraphAxes
{
    /// <summary>
    /// Powers of ten of the SI prefixes that an axis label can show, from atto to exa.
    /// </summary>
    enum UnitPrefixOrders
    {
        atto = -18,
        exa = 18
    }
}
