/*
 * Resolves fonts through the font list controller and writes them onto element instances. Register
 * sets the font at once but remembers only font-reference templates. UpdateValue can then
 * re-resolve those and write the result to the same property, while other font templates are
 * applied just once.
 */
using Scada.Common;
using Scada.WebEngine.Data;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Controllers;
using System;
using System.Collections.Generic;

namespace Scada.WebEngine.WebLogic.Registries
{
    internal class FontRegistry : IFontRegistry
    {
        private readonly IFontListController _fontListController;
        /// <summary>
        /// Each entry is template, instance and property name. Registering the same instance and
        /// property twice gives two entries, and on UpdateValue the later one is written last.
        /// </summary>
        private readonly List<Tuple<FontRefTemplate, Instance, string>> _registrationList;

        internal FontRegistry(IFontListController fontListController)
        {
            ArgumentValidation.Validate(nameof(fontListController), fontListController);
            _fontListController = fontListController;

            _registrationList = new List<Tuple<FontRefTemplate, Instance, string>>();
        }

        /// <summary>
        /// propertyName defaults to the Font property; the font is resolved and written before the
        /// reference check.
        /// </summary>
        public void Register(FontBaseTemplate webFontElement, Instance elementInstance, string propertyName = nameof(Instance.Font))
        {
            ArgumentValidation.Validate(nameof(webFontElement), webFontElement);
            ArgumentValidation.Validate(nameof(elementInstance), elementInstance);

            var fontInstance = _fontListController.GetFont(webFontElement);
            elementInstance.SetPropertyValue(propertyName, fontInstance);

            if (webFontElement is FontRefTemplate fontRefTemplate)
            {
                _registrationList.Add(new Tuple<FontRefTemplate, Instance, string>(fontRefTemplate, elementInstance, propertyName));
            }
        }

        public void UpdateValue()
        {
            foreach (var registrationTuple in _registrationList)
            {
                var fontInstance = _fontListController.GetFont(registrationTuple.Item1);
                registrationTuple.Item2.SetPropertyValue(registrationTuple.Item3, fontInstance);
            }
        }
    }
}
