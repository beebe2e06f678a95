namespace Scada.WebEngine.WebLogic
{
    /// <summary>
    /// Description of set point
    /// </summary>
    public class SetPointDescription
    {
        /// <summary>
        /// Internal, so only this assembly creates descriptions. The constructor sets only the
        /// variable name. DataType keeps its default, and Min, Max, MaxLength, Digits, Value and
        /// Step stay null until a caller assigns them.
        /// </summary>
        internal SetPointDescription(string variableName)
        {
            VariableName = variableName;
        }

        /// <summary>
        /// Get the variable name
        /// </summary>
        public string VariableName { get; set; }

        /// <summary>
        /// Get the data type
        /// </summary>
        public SetPointDataType DataType { get; set; }

        /// <summary>
        /// Get the valid minimal value
        /// </summary>
        public double? Min { get; set; }

        /// <summary>
        /// Get the valid maximum value
        /// </summary>
        public double? Max { get; set; }

        /// <summary>
        /// Get the maximal length of text value
        /// </summary>
        public int? MaxLength { get; set; }

        /// <summary>
        /// Get the number of digits after the decimal point
        /// </summary>
        public int? Digits { get; set; }

        /// <summary>
        /// Get the set value
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Get the step of set value changing
        /// </summary>
        public double? Step { get; set; }
    }
}
