/*
 * Declares how project variables are read and written from screen elements. Writes name a frame
 * id, element id and variable name, and pass either one object or separate numeric and string
 * parts. Lookups use the Try pattern for variable templates, for type templates by id and for
 * current values. CheckUserLevel takes the same element address as the writes.
 */
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.MetadataFormat;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Registries;

namespace Scada.WebEngine.WebLogic.Controllers
{
    /// <summary>
    /// Delegate with the same parameters as UpdateValueExplicit.
    /// </summary>
    public delegate void UpdateValueExplicitDelegate(string frameId, string elementId, string variableName, double numValue, string strValue);

    public interface IVariableController : IProjectController, IApiController
    {
        void UpdateValue(string frameId, string elementId, string variableName, object value);
        void UpdateValueExplicit(string frameId, string elementId, string variableName, double numValue, string strValue);

        void AddRegistry(IVariableRegistry registry);
        void RemoveRegistry(IVariableRegistry registry);

        bool TryGetVariableTemplate(string variableName, out VariableTemplate variableTemplate);
        bool TryGetVariableTypeTemplate(int typeId, out VariableTypeTemplate variableTypeTemplate);
        bool TryGetVariableValue(string variableName, out object value);
        void CheckUserLevel(string frameId, string elementId, string variableName);
    }
}
