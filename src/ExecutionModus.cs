namespace Scada.WebEngine.WebLogic
{
    /// <summary>
    /// Counts of window contexts that a function opens.
    /// </summary>
    public static class ExecutionModus
    {
        /// <summary>
        /// The function opens one new window context.
        /// </summary>
        public const int InScreen = 1;
    }
}
