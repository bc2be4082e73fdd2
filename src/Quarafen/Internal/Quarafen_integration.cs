namespace Quarafen.Internal
{
    public enum InterfaceStreamMode
    {
        Disabled = 0,
        Enabled = 1
    }

    public enum InternalStreamMode
    {
        Disabled = 0,
        Enabled = 1,
        /// Will force-stream. This mode is only useful when running under UnitTests.
        /// DO NOT USE THIS MODE IN ANY OTHER CASES.
        Forced = 2
    }
}
