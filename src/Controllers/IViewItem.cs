/*
 * Internal view of one frame: its metadata, the screen template and instance shown in it, and the
 * frame instance. SetScreen takes the same optional filter and substitution parameter as
 * SwitchScreen, and GetSetPointDescription needs only an element id.
 */
using Scada.WebEngine.Data;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.MetadataFormat;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Registries;

namespace Scada.WebEngine.WebLogic.Controllers
{
    internal interface IViewItem
    {
        FrameMetadata FrameMetadata { get; }
        ScreenTemplate ScreenTemplate { get; }
        FrameInstance Frame { get; }
        ScreenInstance Instance { get; }
        void SetScreen(ScreenTemplate screenTemplate, ScreenFilterTemplate screenFilter = null, SubstitutionParameter substiVarParameter = null);
        void UnloadFrame();
        SetPointDescription GetSetPointDescription(string elementId);
    }
}
