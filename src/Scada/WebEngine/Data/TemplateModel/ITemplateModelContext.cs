/*
 * Interface for the template workspace: a Load call, the project list, and one lookup per template
 * kind. Each lookup takes a project and the matching metadata record and returns that project's
 * template of that kind.
 */
using System.Collections.Generic;
using Scada.WebEngine.Data.MetadataFormat;

namespace Scada.WebEngine.Data.TemplateModel
{
    /// <summary>
    /// The workspace: the projects and their templates. The web server hands it in.
    /// </summary>
    public interface ITemplateModelContext
    {
        void Load();
        IEnumerable<Project> Projects { get; }
        ScreenTemplate GetScreen(Project project, ScreenMetadata screen);
        FrameTemplate GetFrameById(Project project, FrameMetadata frame);
        FunctionTemplate GetFunction(Project project, FunctionMetadata function);
        ScriptTemplate GetScript(Project project, ScriptMetadata script);
        VariableTemplate GetVariable(Project project, VariableMetadata variable);
        VariableTypeTemplate GetVariableType(Project project, VariableTypeMetadata variableType);
    }
}
