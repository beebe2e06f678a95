/*
 * Holds the session logic's fixed texts as string constants: two exception messages and the column
 * headings of the Aml and Cel lists. Being const, the values are compiled into every caller.
 */
namespace Scada.WebEngine.Localization
{
    /// <summary>
    /// The texts of the session logic.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// Message of the AuthorizationFailedException thrown when a login's password check fails.
        /// </summary>
        public const string WebLogic_Exception_AuthorizationFailed = "Authorization failed.";
        public const string WebLogic_Exception_NoStartProject = "The workspace holds no start project.";

        /// <summary>
        /// EventListTests expects Comes, Goes and Text among the Alarms list's columns.
        /// </summary>
        public const string WebLogic_Aml_TimeReceived = "Comes";
        public const string WebLogic_Aml_TimeCleared = "Goes";
        public const string WebLogic_Aml_TimeAck = "Acknowledged";
        public const string WebLogic_Aml_VariableName = "Variable";
        public const string WebLogic_Aml_Value = "Value";
        public const string WebLogic_Aml_MeasuringUnit = "Unit";
        public const string WebLogic_Aml_VisualText = "Text";
        public const string WebLogic_Aml_UserFullName = "User";
        public const string WebLogic_Aml_Computer = "Computer";
        public const string WebLogic_Aml_Comment = "Comment";

        public const string WebLogic_Cel_TimeReceived = "Time";
        public const string WebLogic_Cel_VisualText = "Text";
        public const string WebLogic_Cel_VariableName = "Variable";
        public const string WebLogic_Cel_Value = "Value";
        /// <summary>
        /// Capitalised CEL, unlike its neighbours, so callers must use this exact spelling.
        /// </summary>
        public const string WebLogic_CEL_MeasuringUnit = "Unit";
        public const string WebLogic_Cel_UserFullName = "User";
        public const string WebLogic_Cel_Computer = "Computer";
    }
}
