namespace SelleVel
{
    /// <summary>
    /// The kind of chart a RAMPChartCtl draws. None draws only the empty message.
    /// </summary>
    public enum ChartType
    {
        None,
        Distribution,
        Histogram,
        Uniform,
        Triangular,
        Normal,
        PERT,
        Beta,
        Correlation,
        Cumulative
    }
}
