namespace SelleVel
{
    /// <summary>
    /// Holds the one RiskAMPTools instance, which its constructor sets. The dialogs and the static
    /// mouse hook procedures reach the add-in through it.
    /// </summary>
    public static class Globals
    {
        public static RiskAMPTools ToolsInstance = null;
    }
}
