/*
 * Declares screen navigation: switching to a screen by name with an optional filter and
 * substitution parameter, closing frames by name or by id, and reading the set-point description
 * of an element in a frame.
 */
using Scada.WebEngine.Data.TemplateModel;

namespace Scada.WebEngine.WebLogic.Controllers
{
    internal delegate void CloseFramesByNameDelegate(string frameName);
    /// <summary>
    /// Same parameter list as SwitchScreen, except that the first parameter is named pictureName.
    /// </summary>
    internal delegate void SwitchScreenDelegate(string pictureName, ScreenFilterTemplate screenFilter = null, SubstitutionParameter substiVarParameter = null);

    /// <summary>
    /// ViewController interface.
    /// </summary>
    public interface IViewController : IProjectController
    {
        void SwitchScreen(string screenName, ScreenFilterTemplate screenFilter = null, SubstitutionParameter substiVarParameter = null);
        void CloseFramesByName(string frameName);
        void CloseFramesById(string frameId);

        SetPointDescription GetSetPointDescription(string frameId, string elementId);
    }
}
