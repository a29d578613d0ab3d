namespace torneTec.Veos.Components.PortCommunication.Internal.Deadlocks
{
    /// <summary>
    /// Enum for different starvation reasons.
    /// </summary>
    internal enum StarvationReason
    {
        /// <summary>
        /// Output port is blocked (untriggered) and has an initial value.
        /// </summary>
        OutputBlocked,

        /// <summary>
        /// Output port is untriggered.
        /// </summary>
        OutputNotTriggered,

        /// <summary>
        /// Output port is triggered but has no value provided.
        /// </summary>
        OutputNoValueProvided,

        /// <summary>
        /// Output port is not connected to a wait for graph.
        /// </summary>
        OutputDisconnected,
    }
}
