/*
 * Rewrites a function script or a variable binding's project variable by passing it through an
 * ordered list of source-to-destination substitution rules. Function templates use the function
 * rules and variable bindings use the variable rules, while both lists share one Substitution
 * built with a single case-sensitivity setting.
 */
using System.Collections.Generic;
using System.Linq;
using Scada.WebEngine.Data;
using Scada.WebEngine.Data.TemplateModel;

namespace Scada.WebEngine.WebLogic
{
    /// <summary>
    /// An aggregated object of all parameters of substitution
    /// </summary>
    public class SubstitutionParameter
    {
        /// <summary>
        /// One instance serves both rule lists, so both follow the same case sensitivity.
        /// </summary>
        private readonly Substitution _substitution;
        private readonly IEnumerable<SubstituteTemplate> _varSubstitutes;
        private readonly IEnumerable<SubstituteTemplate> _funcSubstitutes;

        /// <summary>
        /// Creates the new instance of SubstitutionParameter
        /// </summary>
        public SubstitutionParameter(
            bool caseSensitive,
            IEnumerable<SubstituteTemplate> varSubstitutes,
            IEnumerable<SubstituteTemplate> funcSubstitutes)
        {
            _substitution = new Substitution(caseSensitive);
            _varSubstitutes = varSubstitutes;
            _funcSubstitutes = funcSubstitutes;
        }

        /// <summary>
        /// Perform the substitution of function script.
        /// </summary>
        public string Execute(DynEleFktTemplate dynEleFktElement)
        {
            string value = dynEleFktElement.ProjectFunction;
            return Replace(value, _funcSubstitutes);
        }

        /// <summary>
        /// Perform the substitution of variable.
        /// </summary>
        public string Execute(VarBindingTemplate varBindingElement)
        {
            string value = varBindingElement.ProjectVar;
            return Replace(value, _varSubstitutes);
        }

        private string Replace(string value, IEnumerable<SubstituteTemplate> substituteList)
        {
            // Aggregate seeds with the input and feeds each rule's result into the next rule, so
            // rule order matters. An empty list returns the input unchanged.
            return substituteList.Aggregate<SubstituteTemplate, string>(value,
                (current, substRule) => _substitution.Substitute(
                    current,
                    substRule.Source,
                    substRule.Destination));
        }
    }
}
