/*
 * Holds two static lookup tables that pair a binding name with the updater that applies a variable
 * value to an element. ElementBindingMapping is keyed by both element type and binding name, so
 * DynamicText and NumericalValue elements get their own updaters for "DynEleVar".
 * ValueBindingMapping is keyed by the name alone and maps "DynEleVar" to a plain copy of the
 * value. Each updater is built once here and shared by every lookup, so its fields hold only
 * property names and settings. The position and twist entries pass execution order numbers one to
 * five to their base class, while SimpleBindingUpdater and VisibilityBindingUpdater keep the
 * default of zero.
 */
using System;
using System.Collections.Generic;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Bindings.Elements;


namespace Scada.WebEngine.WebLogic.Bindings
{
    internal static class BindingDefinitions
    {
        /// <summary>
        /// Tuple keys compare by their items, so a lookup with a newly built Tuple of the same
        /// element type and name finds the entry. A pair that is not listed here has no entry.
        /// </summary>
        internal static readonly Dictionary<Tuple<ElementTypes, string>, IBindingUpdater> ElementBindingMapping = new Dictionary<Tuple<ElementTypes, string>, IBindingUpdater>
                                                                                                                       {
                                                                                                                           {
                                                                                                                               new Tuple<ElementTypes, string>(
                                                                                                                                   ElementTypes.DynamicText, "DynEleVar"),
                                                                                                                               new DynamicTextBindingUpdater()
                                                                                                                               },
                                                                                                                           {
                                                                                                                               new Tuple<ElementTypes, string>(
                                                                                                                                   ElementTypes.NumericalValue, "DynEleVar"),
                                                                                                                               new NumericalValueBindingUpdater()
                                                                                                                               }
                                                                                                                       };
        

        /// <summary>
        /// XVar and XVarZoom both write the instance property "X" starting from "StartX", and YVar
        /// and YVarZoom do the same for "Y". Each caches its delta under its own id, so the final
        /// coordinate is the start value plus both deltas.
        /// </summary>
        internal static readonly Dictionary<string, IBindingUpdater> ValueBindingMapping = new Dictionary<string, IBindingUpdater>
        {
            {
                "DynEleVar", new SimpleBindingUpdater("Value")
            },
            {
                "XVarZoom", new PercentageBindingUpdater("Width", "HorizontalOrigin", "StartX", "X", "XZoomVarMin", "XZoomVarMax", "XZoomViewMin", "XZoomViewMax",4)
            },
            {
                "YVarZoom", new PercentageBindingUpdater("Height", "VerticalOrigin", "StartY", "Y", "YZoomVarMin", "YZoomVarMax", "YZoomViewMin", "YZoomViewMax",5)
            },
            {
                "XVar", new PixelBindingUpdater("X", "StartX",  "XVarMin", "XVarMax", "XViewMin", "XViewMax",1)
            },
            {
                "YVar", new PixelBindingUpdater("Y", "StartY", "YVarMin", "YVarMax", "YViewMin", "YViewMax", 2)
            },
            {
                "TwistVar", new DegreeBindingUpdater("Angle", "TwistVarMin", "TwistVarMax", "TwistViewMin", "TwistViewMax",3)
            },
            {
                "BkClVariable", new LimitColorBindingUpdater("BackColor", new[] {"BackColor2","BorderColor"}, null)
            },
            {
                "BkCl2Variable", new LimitColorBindingUpdater("BackColor2", null, "BackColor")
            },
            {
                "LnClVariable", new LimitColorBindingUpdater("LineColorEx", null, null)
            },
            {
                "TextColorVariable", new LimitColorBindingUpdater("TextColor", null, null)
            },
            {
                "VisVariable",new VisibilityBindingUpdater("IsVisible","IsSystemVisible","VisibilityFrom","VisibilityTo","VisibilityFromLimit" )
            },
            {
                "BlinkVar",new FlashingBindingUpdater("Blinking", "UseBlinkColor", "BlinkingBackColor")
            }
        };
    }
}
